<%@ Page language="c#" AutoEventWireup="false" Inherits="MMWebConsole.Server" %>
<%@ Import Namespace="MMWebInterface" %>
<%@ Import Namespace="MMWebConsole" %>
<html>
<head>
<title>Server</title>
<link rel="stylesheet" href="MMWebConsole.css">
<script type="text/javascript">
// Posts the page back with an action (MMPage.MMAction) for the ticked rows.
function DoAction(mode, notify, needSelection)
{
	var form = document.forms[0];
	if (needSelection)
	{
		var boxes = form.elements["chkMail"], ticked = false;
		if (boxes && boxes.length == undefined) boxes = [boxes];
		for (var i = 0; boxes && i < boxes.length; i++) ticked = ticked || boxes[i].checked;
		if (!ticked) { alert("Select at least one item first."); return; }
	}
	form.elements["hidMode"].value = mode;
	form.elements["hidNotify"].value = notify;
	form.submit();
}
// Selects this page's node in the folder tree.
var serverPath = "<%= m_serverPath.Replace("\\", "\\\\").Replace("\"", "\\\"") %>";
if (serverPath.length > 0 && parent.Tree && parent.Tree.SyncTree)
	parent.Tree.SyncTree(serverPath);
</script>
</head>
<body>
<form id="frmServer" method="post" runat="server">
<input type="hidden" name="hidMode" value="<%= (int)MMPage.MMAction.actNone %>">
<input type="hidden" name="hidNotify" value="0">
<h2><%= Server.HtmlEncode(m_serverPath.Replace(",", " > ")) %></h2>
<% if (m_pageDescription != null && m_pageDescription.Length > 0) { %><p><%= Server.HtmlEncode(m_pageDescription) %></p><% } %>

<% if (m_serviceId == (int)MMServiceEnum.mmsReceiver && m_receiverDetails != null) { %>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td>Messages received today</td><td><%= m_receiverDetails.NoReceivedMessagesIn %> (<%= ConvertBytesToString(m_receiverDetails.BytesReceivedIn) %>)</td></tr>
<tr><td>Messages forwarded today</td><td><%= m_receiverDetails.NoReceivedMessagesOut %> (<%= ConvertBytesToString(m_receiverDetails.BytesReceivedOut) %>)</td></tr>
<tr><td>Engine backlog</td><td><%= FormatEngineTimeBehind(m_receiverDetails.EngineTimeBehind) %></td></tr>
</table>
<% } %>

<% if (m_serviceId == (int)MMServiceEnum.mmsSender && m_senderDetails != null) { %>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td>Messages awaiting delivery</td><td><%= m_senderDetails.NoMessages %></td></tr>
<tr><td>Messages sent in today</td><td><%= m_senderDetails.NoSentMessagesIn %> (<%= ConvertBytesToString(m_senderDetails.BytesSentIn) %>)</td></tr>
<tr><td>Messages sent out today</td><td><%= m_senderDetails.NoSentMessagesOut %> (<%= ConvertBytesToString(m_senderDetails.BytesSentOut) %>)</td></tr>
</table>
<p>
<input type="button" value="Kill Message" onclick="DoAction(<%= (int)MMPage.MMAction.actMail %>, 0, true)">
<input type="button" value="Kill Message and Notify Sender" onclick="DoAction(<%= (int)MMPage.MMAction.actMail %>, 1, true)">
<input type="button" value="Dial Now" onclick="DoAction(<%= (int)MMPage.MMAction.actDialNow %>, 0, false)">
</p>
<% } %>

<% if (m_serviceId == (int)MMServiceEnum.mmsNone && m_Rows > 0) { %>
<p>
<input type="button" value="Process Now" onclick="DoAction(<%= (int)MMPage.MMAction.actServerDomains %>, 0, true)">
<input type="button" value="Kill Queue" onclick="DoAction(<%= (int)MMPage.MMAction.actServerSendQueue %>, 0, true)">
</p>
<% } %>

<asp:DataGrid id="dgServerInfo" runat="server" AutoGenerateColumns="false" BorderWidth="1" CellPadding="3" Width="100%">
	<HeaderStyle Font-Bold="true"></HeaderStyle>
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><img src="<%# DataBinder.Eval(Container.DataItem, "ImagePath") %>" alt=""></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Service">
			<ItemTemplate><%# m_Rows == 0 ? "" : "<a href=\"Server.aspx?ServerId=" + m_serverId + "&amp;ServiceId=" + DataBinder.Eval(Container.DataItem, "ServiceId") + "\">" + DataBinder.Eval(Container.DataItem, "Category") + "</a>" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Status">
			<ItemTemplate><%# m_Rows == 0 ? "Server appears to be offline" : Server.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Summary")) %></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>

<asp:DataGrid id="dgReceiver" runat="server" AutoGenerateColumns="false" BorderWidth="1" CellPadding="3" Width="100%">
	<HeaderStyle Font-Bold="true"></HeaderStyle>
	<Columns>
		<asp:TemplateColumn HeaderText="Sender">
			<ItemTemplate><%# m_Rows == 0 ? m_msg : Server.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Sender")) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn HeaderText="Recipients" DataField="Recipients"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="HELO Name" DataField="HELOName"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="DNS Name" DataField="DNSPtrName"></asp:BoundColumn>
		<asp:TemplateColumn HeaderText="Started">
			<ItemTemplate><%# m_Rows == 0 ? "" : ((DateTime)DataBinder.Eval(Container.DataItem, "StartTime")).ToString("G") %></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>

<asp:DataGrid id="dgSender" runat="server" AutoGenerateColumns="false" BorderWidth="1" CellPadding="3" Width="100%">
	<HeaderStyle Font-Bold="true"></HeaderStyle>
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# m_Rows == 0 ? "" : "<input type=\"checkbox\" name=\"chkMail\" value=\"" + Server.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "MessageName")) + "\">" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Sender">
			<ItemTemplate><%# m_Rows == 0 ? m_msg : Server.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Sender")) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn HeaderText="Recipients" DataField="Recipients"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="Domain" DataField="Domain"></asp:BoundColumn>
		<asp:BoundColumn HeaderText="Message" DataField="MessageName"></asp:BoundColumn>
		<asp:TemplateColumn HeaderText="Size">
			<ItemTemplate><%# m_Rows == 0 ? "" : ConvertBytesToString((int)DataBinder.Eval(Container.DataItem, "Size")) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Started">
			<ItemTemplate><%# m_Rows == 0 ? "" : ((DateTime)DataBinder.Eval(Container.DataItem, "StartTime")).ToString("G") %></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>

<asp:DataGrid id="dgDomains" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
	OnPageIndexChanged="dgDomains_Page" BorderWidth="1" CellPadding="3" Width="100%">
	<HeaderStyle Font-Bold="true"></HeaderStyle>
	<PagerStyle Mode="NumericPages"></PagerStyle>
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# m_Rows == 0 ? "" : "<input type=\"checkbox\" name=\"chkMail\" value=\"" + Server.HtmlEncode(DataBinder.Eval(Container.DataItem, "DomainName") + "+" + DataBinder.Eval(Container.DataItem, "SpecialRoute")) + "\">" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Domain">
			<ItemTemplate><%# m_Rows == 0 ? m_msg : "<a href=\"domain.aspx?serverId=" + m_serverId + "&amp;domainName=" + Server.UrlEncode((string)DataBinder.Eval(Container.DataItem, "DomainName")) + "&amp;specialRoute=" + DataBinder.Eval(Container.DataItem, "SpecialRoute") + "\">" + Server.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "DomainName")) + "</a>" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Special Route">
			<ItemTemplate><%# m_Rows == 0 ? "" : ((bool)DataBinder.Eval(Container.DataItem, "SpecialRoute") ? "Yes" : "No") %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Messages">
			<ItemTemplate><%# m_Rows == 0 ? "" : DataBinder.Eval(Container.DataItem, "QueuedMessages").ToString() %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Retries">
			<ItemTemplate><%# m_Rows == 0 ? "" : DataBinder.Eval(Container.DataItem, "NoRetries").ToString() %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Next Retry">
			<ItemTemplate><%# m_Rows == 0 ? "" : DataBinder.Eval(Container.DataItem, "StringRetryTime") %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Active Threads">
			<ItemTemplate><%# m_Rows == 0 ? "" : DataBinder.Eval(Container.DataItem, "ActiveThreads").ToString() %></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>
</form>
</body>
</html>
