<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.NotConfigured" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Web Console - Not configured</title>
	<link rel="stylesheet" href="MMWebConsole.css">
</head>
<body>
	<h2>The Web Console is not configured</h2>
	<p>This site has not been configured yet. Run the web components configuration tool on the web
	server and save the console's settings.</p>
</body>
</html>
