<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Login" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Web Console - Log in</title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript">
		// The login page always fills the whole window, not a frame of the console.
		if (top != self) top.location.href = self.location.href;
	</script>
</head>
<body onload="document.forms[0].txtUsername.focus()">
	<form id="frmLogin" method="post" runat="server">
		<h2>Web Console</h2>
		<p>Log in with your Array Manager account (DOMAIN\user).</p>
		<p class="error" id="errMsg"><%= Server.HtmlEncode(m_errMsg) %></p>
		<table>
			<tr><td>User name:</td><td><input type="text" name="txtUsername" id="txtUsername" size="30"></td></tr>
			<tr><td>Password:</td><td><input type="password" name="txtPwd" id="txtPwd" size="30"></td></tr>
			<tr><td></td><td><input type="submit" value="Log in"></td></tr>
		</table>
		<p class="version">Version <%= GetVersionString() %></p>
	</form>
</body>
</html>
