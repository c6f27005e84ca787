<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Top" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Web Console</title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript" src="MMWebConsole.js"></script>
</head>
<body class="top">
	<table width="100%">
		<tr>
			<td><img src="<%= m_statusImage %>" alt=""> <%= Server.HtmlEncode(m_statusText) %></td>
			<td align="right"><a href="javascript:<%= m_LogoutJSFunc %>" id="lnkLogout">Log out</a></td>
		</tr>
	</table>
</body>
</html>
