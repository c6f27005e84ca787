<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.History" %>
<%@ Register TagPrefix="mm" TagName="SearchResults" Src="Modules/SearchResults.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Mail History</title>
	<link rel="stylesheet" href="MMWebConsole.css">
</head>
<body>
<form id="frmHistory" method="post" runat="server">
	<input type="hidden" name="hidMode" value="0">
	<h2>Mail History</h2>
	<p>Messages of the last ten years, page <%= m_currPage %>.
		<input type="button" class="ActionBtn" value="Find" onclick="location.href='FindMail.aspx?from=2'"></p>
	<mm:SearchResults id="modSearchResults" runat="server" />
</form>
</body>
</html>
