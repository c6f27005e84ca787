<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.ShowMail" %>
<%@ Import Namespace="MMWebConsole" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="Microsoft.Web.UI.WebControls" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Message</title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript" src="MMWebConsole.js"></script>
	<script type="text/javascript">
		// Posts the page with an action (hidShowMailMode): 0 show another component, 1 delete,
		// 4 restore, 5 next, 6 previous.
		function DoAction(mode, question)
		{
			if (question && !confirm(question))
				return;
			var form = document.forms[0];
			form.hidShowMailMode.value = mode;
			form.submit();
		}

		// Opens the release or forward page for this message (from=2: the message view).
		function OpenMail(page)
		{
			location.href = page + "?MsgID=<%= m_MsgIdx %>&from=2&ShowFrom=<%= (int)m_showFrom %>&FolderID=<%= m_folderID %>";
		}
	</script>
</head>
<body>
<form id="frmShowMail" method="post" runat="server">
	<input type="hidden" name="hidShowMailMode" value="0">
	<input type="hidden" name="hidMsgID" value="<%= m_MsgIdx %>">

	<p>
		<a href="<%= m_showFrom == ShowMailFrom.smfHistory ? "History.aspx" : m_showFrom == ShowMailFrom.smfFind ? "FindMailResults.aspx?mode=1" : "Mails.aspx" %>">Back to the list</a>
<% if (!m_isTop) { %>
		<input type="button" class="ActionBtn" value="Previous" onclick="DoAction(6)">
<% } %>
<% if (!m_isBottom) { %>
		<input type="button" class="ActionBtn" value="Next" onclick="DoAction(5)">
<% } %>
<% if (m_showRelease) { %>
		<input type="button" class="ActionBtn" value="Release" onclick="OpenMail('ReleaseOptions.aspx')">
<% } %>
<% if (m_showForward) { %>
		<input type="button" class="ActionBtn" value="Forward" onclick="OpenMail('ForwardMail.aspx')">
<% } %>
<% if (m_showRestore) { %>
		<input type="button" class="ActionBtn" value="Restore" onclick="DoAction(4)">
<% } %>
<% if (m_showDelete) { %>
		<input type="button" class="ActionBtn" value="Delete" onclick="DoAction(1, '<%= m_isRecycleBin ? "Delete this message permanently?" : "Move this message to the recycle bin?" %>')">
<% } %>
	</p>

	<table cellpadding="3">
		<tr><td>From:</td><td id="msgFrom"><%= m_From %></td></tr>
		<tr><td>To:</td><td id="msgTo"><%= m_To %></td></tr>
		<tr><td>Subject:</td><td id="msgSubject"><%= m_Subject %></td></tr>
		<tr><td>Date:</td><td><%= m_Date %></td></tr>
		<tr><td>Size:</td><td><%= m_Size %></td></tr>
		<tr><td>Folder:</td><td id="msgFolder"><%= Server.HtmlEncode(m_FolderName == null ? "" : m_FolderName) %><%= m_folderIsReadOnly ? " (read only)" : "" %></td></tr>
		<tr><td>Message:</td><td><%= Server.HtmlEncode(m_MsgName) %> <%= Server.HtmlEncode(m_Path == null ? "" : m_Path) %></td></tr>
	</table>

<% if (m_noComponents > 0) { %>
	<p>Component:
		<select name="lstComponents" onchange="DoAction(0)">
<% for (m_count = 0; m_count < m_noComponents; m_count++) { %>
			<option value="<%= m_count %>"<%= m_count == m_selectedComponent ? " selected" : "" %>><%= Server.HtmlEncode(m_details[(uint)m_count].Name) %> (<%= Server.HtmlEncode(m_details[(uint)m_count].Type) %>)</option>
<% } %>
		</select>
	</p>
<% } %>
	<iewc:TabStrip id="myTab" runat="server" />
	<iewc:MultiPage id="Components" runat="server" />

<% if (m_details.IsHistory) { %>
	<h3>Message text</h3>
	<p><%= m_msgTextStatus %></p>
	<pre><%= Server.HtmlEncode(m_Msg == null ? "" : m_Msg) %></pre>
<% } %>

	<h3>Message log</h3>
	<pre id="msgLog"><%= m_MsgLog %></pre>
</form>
</body>
</html>
