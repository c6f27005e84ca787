<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.FindMailResults" %>
<%@ Register TagPrefix="mm" TagName="FindMailOptions" Src="Modules/FindMailOptions.ascx" %>
<%@ Register TagPrefix="mm" TagName="SearchResults" Src="Modules/SearchResults.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Find Results</title>
	<link rel="stylesheet" href="MMWebConsole.css">
</head>
<body>
<form id="frmFindResults" method="post" runat="server">
	<input type="hidden" name="hidMode" value="0">
	<h2>Find Messages</h2>
	<mm:FindMailOptions id="modFindOptions" runat="server" />
	<h3>Results, page <%= CurrentPage %></h3>
	<mm:SearchResults id="modSearchResults" runat="server" />
</form>
</body>
</html>
