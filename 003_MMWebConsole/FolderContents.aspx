<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.FolderContents" %>
<%@ Import Namespace="MMWebInterface" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Folder Contents</title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript">
<% if (m_foldersChanged) { %>
		// New day folders: rebuild the tree (and the session's day-folder table) on this folder.
		if (parent.Tree)
			parent.Tree.location.href = "Tree.aspx?folderid=<%= m_folderId %>";
<% } %>
	</script>
</head>
<body>
<form id="frmFolderContents" method="post" runat="server">
	<h2><%= Server.HtmlEncode(m_folderDescription) %></h2>
	<p><%= Server.HtmlEncode(m_folderPath.Replace(",", " > ")) %> (<%= m_noItems %> <%= dgFolders.Visible ? "folders" : "days" %>)</p>

	<asp:DataGrid id="dgFolders" runat="server" AutoGenerateColumns="False" AllowPaging="True"
		PagerStyle-Mode="NumericPages" CellPadding="3" Width="100%">
		<HeaderStyle Font-Bold="True" />
		<Columns>
			<asp:TemplateColumn HeaderText="Folder">
				<ItemTemplate><a href="<%# ((MailFolder)Container.DataItem).FolderType == (int)MMConsoleFolderType.ftTrash ? "Mails.aspx" : "FolderContents.aspx" %>?folderid=<%# ((MailFolder)Container.DataItem).FolderID %>"><%# Server.HtmlEncode(((MailFolder)Container.DataItem).FolderName) %></a></ItemTemplate>
			</asp:TemplateColumn>
			<asp:BoundColumn DataField="NumFiles" HeaderText="Messages" />
			<asp:BoundColumn DataField="FolderRetentionDays" HeaderText="Retention (days)" />
		</Columns>
	</asp:DataGrid>

	<asp:DataGrid id="dgDayFolders" runat="server" AutoGenerateColumns="False" AllowPaging="True"
		PagerStyle-Mode="NumericPages" CellPadding="3" Width="100%">
		<HeaderStyle Font-Bold="True" />
		<Columns>
			<asp:TemplateColumn HeaderText="Day">
				<ItemTemplate><%# m_noItems == 0 ? "There are no messages in this folder." : "<a href=\"Mails.aspx?dayfolderid=" + m_folderId + ";" + (m_noItems - 1 - Container.DataSetIndex) + "&amp;folderid=" + m_folderId + "\">" + ((MailDayFolder)Container.DataItem).StartTime.ToLongDateString() + "</a>" %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Messages">
				<ItemTemplate><%# m_noItems == 0 ? "" : ((MailDayFolder)Container.DataItem).NumFiles.ToString() %></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
</form>
</body>
</html>
