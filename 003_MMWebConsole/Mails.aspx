<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Mails" %>
<%@ Import Namespace="MMWebInterface" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Messages</title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript">
		// The row indexes of the checked messages.
		function SelectedMails()
		{
			var ids = [];
			var boxes = document.getElementsByName("chkMail");
			for (var i = 0; i < boxes.length; i++)
				if (boxes[i].checked)
					ids.push(boxes[i].value);
			return ids;
		}

		// Posts the page with an action (hidMode): 1 delete, 4 restore, 8 empty the recycle bin.
		function DoAction(mode, question)
		{
			if (mode != 8 && SelectedMails().length == 0)
			{
				alert("Select one or more messages first.");
				return;
			}
			if (question && !confirm(question))
				return;
			var form = document.forms[0];
			form.hidMode.value = mode;
			form.submit();
		}

		// Opens the release or forward page for the checked messages (from=1: this list).
		function OpenSelected(page)
		{
			var ids = SelectedMails();
			if (ids.length == 0)
			{
				alert("Select one or more messages first.");
				return;
			}
			location.href = page + "?MsgID=" + ids.join(";") + "&from=1&FolderID=<%= m_folderId %>";
		}
<% if (m_doSync && m_treePath != null) { %>
		if (parent.Tree && parent.Tree.SyncTree)
			parent.Tree.SyncTree("<%= HttpUtility.JavaScriptStringEncode(m_treePath) %>");
<% } %>
	</script>
</head>
<body>
<form id="frmMails" method="post" runat="server">
	<input type="hidden" name="hidMode" value="0">
	<input type="hidden" name="hidSortExpression" value="<%= Server.HtmlEncode(m_SortExpression == null ? "" : m_SortExpression) %>">
	<input type="hidden" name="hidSortAscending" value="<%= m_SortAscending %>">

	<h2><%= Server.HtmlEncode(m_folderDescription) %><%= m_folderIsReadOnly ? " (read only)" : "" %></h2>
	<p><%= m_totalMessages %> message(s)<%= m_Rows > 0 ? ", page " + m_currPage : "" %></p>

	<p>
<% if (m_isRecycleBin) { %>
		<input type="button" class="ActionBtn" value="Restore" onclick="DoAction(4)">
		<input type="button" class="ActionBtn" value="Delete" onclick="DoAction(1, 'Delete the selected messages permanently?')">
		<input type="button" class="ActionBtn" value="Empty Recycle Bin" onclick="DoAction(8, 'Delete every message in the recycle bin permanently?')">
<% } else { %>
<% if (AccessCheck(m_folderId, FolderRights.frRelease)) { %>
		<input type="button" class="ActionBtn" value="Release" onclick="OpenSelected('ReleaseOptions.aspx')">
<% } if (AccessCheck(m_folderId, FolderRights.frForwardMsg)) { %>
		<input type="button" class="ActionBtn" value="Forward" onclick="OpenSelected('ForwardMail.aspx')">
<% } if (AccessCheck(m_folderId, FolderRights.frDelete) && !m_folderIsReadOnly) { %>
		<input type="button" class="ActionBtn" value="Delete" onclick="DoAction(1, 'Move the selected messages to the recycle bin?')">
<% } %>
<% } %>
		<input type="button" class="ActionBtn" value="Find" onclick="location.href='FindMail.aspx?from=1'">
	</p>

	<asp:DataGrid id="dgMails" runat="server" AutoGenerateColumns="False" AllowCustomPaging="True" AllowPaging="True"
		AllowSorting="True" PagerStyle-Mode="NextPrev" PagerStyle-PrevPageText="&lt; Previous" PagerStyle-NextPageText="Next &gt;"
		CellPadding="3" Width="100%">
		<HeaderStyle Font-Bold="True" />
		<Columns>
			<asp:TemplateColumn>
				<ItemTemplate><%# ((Message)Container.DataItem).MessageName == null ? "" : "<input type=\"checkbox\" name=\"chkMail\" value=\"" + Container.ItemIndex + "\">" %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Date/Time" SortExpression="Date/Time">
				<ItemTemplate><%# ((Message)Container.DataItem).MessageName == null ? "" : "<a href=\"ShowMail.aspx?MsgID=" + Container.ItemIndex + "&amp;ShowFrom=1\">" + ((Message)Container.DataItem).TimeArrived.ToString("g") + "</a>" %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:BoundColumn DataField="Sender" HeaderText="Sender" SortExpression="Sender" />
			<asp:BoundColumn DataField="Recipient" HeaderText="Recipients" SortExpression="Recipients" />
			<asp:TemplateColumn HeaderText="Subject" SortExpression="Subject">
				<ItemTemplate><%# ((Message)Container.DataItem).MessageName == null ? "" : "<a href=\"ShowMail.aspx?MsgID=" + Container.ItemIndex + "&amp;ShowFrom=1\">" + Server.HtmlEncode(((Message)Container.DataItem).Subject) + "</a>" %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:BoundColumn DataField="DisplaySize" HeaderText="Size" SortExpression="Size" />
			<asp:BoundColumn DataField="Description" HeaderText="Description" SortExpression="Description" />
			<asp:TemplateColumn HeaderText="Attachments" SortExpression="Attachments">
				<ItemTemplate><%# ((Message)Container.DataItem).HasAttachments ? "Yes" : "" %></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
<% if (m_Rows == 0) { %>
	<p>There are no messages in this folder.</p>
<% } %>
</form>
</body>
</html>
