<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Error" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Web Console - Error</title>
	<link rel="stylesheet" href="MMWebConsole.css">
</head>
<body>
	<h2><%= m_unexpected ? "An unexpected error has occurred" : "Error" %></h2>
	<p class="error" id="errMsg"><%= Server.HtmlEncode(m_errMsg == null ? "" : m_errMsg) %></p>
	<p><a href="Login.aspx" target="_top">Return to the login page</a></p>
</body>
</html>
