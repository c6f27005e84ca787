<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.ForwardMail" %>
<%@ Import Namespace="MMWebConsole" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title><%= m_title %></title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript">
		function CheckInput()
		{
			if (document.forms[0].txtFwdTo.value.replace(/\s/g, "") == "")
			{
				alert("Enter the address(es) to forward to.");
				return false;
			}
			return true;
		}
	</script>
</head>
<body>
	<h2><%= m_title %></h2>
<% if (m_errMsg.Length > 0) { %>
	<p class="error" id="errMsg"><%= m_errMsg %></p>
<% } %>
<% if (m_getInput) { %>
	<form id="frmForward" method="post" onsubmit="return CheckInput()">
		<p>Forward to (separate addresses with ';'):<br>
			<input type="text" name="txtFwdTo" size="60" value="<%= Server.HtmlEncode(m_fwdTo) %>"></p>
		<p><input type="checkbox" name="chkDelete" id="chkDelete"> <label for="chkDelete">Delete the message(s) after forwarding</label></p>
		<p><input type="submit" class="ActionBtn" value="Forward">
			<input type="button" class="ActionBtn" value="Cancel" onclick="history.back()"></p>
	</form>
<% } else { %>
<% if (m_errMsg.Length == 0) { %>
	<p id="result">The message(s) have been forwarded to <%= Server.HtmlEncode(m_fwdTo) %>.</p>
<% } %>
	<p><a href="<%= m_showFrom == ShowMailFrom.smfHistory ? "History.aspx" : m_showFrom == ShowMailFrom.smfFind ? "FindMailResults.aspx?mode=1" : "Mails.aspx" %>">Back to the list</a></p>
<% } %>
</body>
</html>
