<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.FindMail" %>
<%@ Register TagPrefix="mm" TagName="FindMailOptions" Src="Modules/FindMailOptions.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Find Messages</title>
	<link rel="stylesheet" href="MMWebConsole.css">
</head>
<body>
<form id="frmFindMail" method="post" runat="server">
	<input type="hidden" name="hidMode" value="7">
	<h2>Find Messages</h2>
	<mm:FindMailOptions id="modFindOptions" runat="server" />
</form>
</body>
</html>
