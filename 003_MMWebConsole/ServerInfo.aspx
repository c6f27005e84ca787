<%@ Page language="c#" AutoEventWireup="false" Inherits="MMWebConsole.ServerInfo" %>
<%@ Import Namespace="MMWebConsole" %>
<html>
<head>
<title>Servers</title>
<link rel="stylesheet" href="MMWebConsole.css">
</head>
<body>
<form id="frmServerInfo" method="post" runat="server">
<h2><img src="images/all_servers.gif" alt=""> Servers</h2>
<asp:DataGrid id="dgServers" runat="server" AutoGenerateColumns="false" AllowPaging="true" BorderWidth="1" CellPadding="3" Width="100%">
	<HeaderStyle Font-Bold="true"></HeaderStyle>
	<PagerStyle Mode="NumericPages"></PagerStyle>
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# Container.DataItem is MMServerInfoEX ? "<img src=\"" + ((MMServerInfoEX)Container.DataItem).IconType + "\" alt=\"\">" : "" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Server">
			<ItemTemplate><%# Container.DataItem is MMServerInfoEX ? "<a href=\"Server.aspx?ServerId=" + ((MMServerInfoEX)Container.DataItem).ServerId + "\">" + Server.HtmlEncode(((MMServerInfoEX)Container.DataItem).ServerName) + "</a>" : "There are no items to show in this view." %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn HeaderText="Description" DataField="ServerDescription"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="Location" DataField="Location"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="Version" DataField="ProductVersion"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="Configuration" DataField="Configuration"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="State" DataField="State"></asp:BoundColumn>
	</Columns>
</asp:DataGrid>
</form>
</body>
</html>
