<%@ Page language="c#" AutoEventWireup="false" Inherits="MMWebConsole.Alerts" %>
<%@ Import Namespace="MMWebConsole" %>
<html>
<head>
<title>Alert History</title>
<link rel="stylesheet" href="MMWebConsole.css">
</head>
<body>
<form id="frmAlerts" method="post" runat="server">
<input type="hidden" name="hidSortExpression" value="<%= m_SortExpression %>">
<input type="hidden" name="hidSortAscending" value="<%= m_SortAscending %>">
<h2><img src="images/alert_history.gif" alt=""> <%= m_nodeDescription %></h2>
<asp:DataGrid id="dgAlerts" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true"
	BorderWidth="1" CellPadding="3" Width="100%">
	<HeaderStyle Font-Bold="true"></HeaderStyle>
	<PagerStyle Mode="NumericPages"></PagerStyle>
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# Container.DataItem is MMAlertEX ? "<img src=\"" + ((MMAlertEX)Container.DataItem).IconType + "\" alt=\"\">" : "" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn HeaderText="Type" DataField="AlertTypeString" SortExpression="Type"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="Server" DataField="ServerNode" SortExpression="Server"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="Service" DataField="Source" SortExpression="ServiceName"></asp:BoundColumn>
		<asp:TemplateColumn HeaderText="Time" SortExpression="Time">
			<ItemTemplate><%# Container.DataItem is MMAlertEX ? ((MMAlertEX)Container.DataItem).Triggered.ToString("G") : "" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Description" SortExpression="Description">
			<ItemTemplate><%# Container.DataItem is MMAlertEX ? Server.HtmlEncode(((MMAlertEX)Container.DataItem).Description) : "There are no items to show in this view." %></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>
</form>
</body>
</html>
