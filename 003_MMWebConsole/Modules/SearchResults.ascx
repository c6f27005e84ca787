<%@ Control Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Modules.SearchResults" %>
<%@ Import Namespace="MMWebInterface" %>
<script type="text/javascript">
	// The checked results, each "row,folder,deleted".
	function SelectedResults()
	{
		var ids = [];
		var boxes = document.getElementsByName("chkMail");
		for (var i = 0; i < boxes.length; i++)
			if (boxes[i].checked)
				ids.push(boxes[i].value);
		return ids;
	}

	// Posts the page with an action (hidMode): 1 delete, 4 restore.
	function ResultsAction(mode, question)
	{
		var ids = SelectedResults();
		if (ids.length == 0)
		{
			alert("Select one or more messages first.");
			return;
		}
		// Messages in read-only (archive) folders cannot be deleted.
		var readOnly = ",<%= m_archiveFolders %>,";
		for (var i = 0; mode == 1 && i < ids.length; i++)
			if (readOnly.indexOf("," + ids[i].split(",")[1] + ",") >= 0)
			{
				alert("Messages in read-only folders cannot be deleted.");
				return;
			}
		if (question && !confirm(question))
			return;
		// (Mono renders the server form without its name: then it is the page's only form.)
		var form = <%= m_mainFormName %> || document.forms[0];
		form.hidMode.value = mode;
		form.submit();
	}

	// Opens the release or forward page for the checked results (from: 3 history, 4 find).
	function OpenResults(page)
	{
		var ids = SelectedResults();
		if (ids.length == 0)
		{
			alert("Select one or more messages first.");
			return;
		}
		var folders = [];
		for (var i = 0; i < ids.length; i++)
			folders.push(ids[i].split(",")[1]);
		location.href = page + "?MsgID=" + ids.join(";") + "&from=<%= m_inHistory ? 3 : 4 %>&FolderID=" + folders.join(";");
	}
</script>
<input type="hidden" name="hidSortExpression" value="<%= Server.HtmlEncode(m_SortExpression == null ? "" : m_SortExpression) %>">
<input type="hidden" name="hidSortAscending" value="<%= m_SortAscending %>">
<p>
	<input type="button" class="ActionBtn" value="Release" onclick="OpenResults('ReleaseOptions.aspx')">
	<input type="button" class="ActionBtn" value="Forward" onclick="OpenResults('ForwardMail.aspx')">
	<input type="button" class="ActionBtn" value="Delete" onclick="ResultsAction(1, 'Delete the selected messages?')">
	<input type="button" class="ActionBtn" value="Restore" onclick="ResultsAction(4)">
</p>
<asp:DataGrid id="dgHistory" runat="server" AutoGenerateColumns="False" AllowCustomPaging="True" AllowPaging="True"
	AllowSorting="True" PagerStyle-Mode="NextPrev" PagerStyle-PrevPageText="&lt; Previous" PagerStyle-NextPageText="Next &gt;"
	CellPadding="3" Width="100%">
	<HeaderStyle Font-Bold="True" />
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# ((Message)Container.DataItem).MessageName == null ? "" : "<input type=\"checkbox\" name=\"chkMail\" value=\"" + Container.ItemIndex + "," + ((Message)Container.DataItem).FolderId + "," + (int)((Message)Container.DataItem).Deleted + "\">" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Date/Time" SortExpression="Date/Time">
			<ItemTemplate><%# ((Message)Container.DataItem).MessageName == null ? "" : "<a href=\"ShowMail.aspx?MsgID=" + Container.ItemIndex + "&amp;ShowFrom=" + (int)m_getList + "\">" + ((Message)Container.DataItem).TimeArrived.ToString("g") + "</a>" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn DataField="Sender" HeaderText="Sender" SortExpression="Sender" />
		<asp:BoundColumn DataField="Recipient" HeaderText="Recipients" SortExpression="Recipients" />
		<asp:TemplateColumn HeaderText="Subject" SortExpression="Subject">
			<ItemTemplate><%# ((Message)Container.DataItem).MessageName == null ? "" : "<a href=\"ShowMail.aspx?MsgID=" + Container.ItemIndex + "&amp;ShowFrom=" + (int)m_getList + "\">" + Server.HtmlEncode(((Message)Container.DataItem).Subject) + "</a>" %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn DataField="DisplaySize" HeaderText="Size" SortExpression="Size" />
		<asp:BoundColumn DataField="FolderName" HeaderText="Folder" SortExpression="Folder" />
		<asp:BoundColumn DataField="ClassificationName" HeaderText="Classification" SortExpression="Classification" />
	</Columns>
</asp:DataGrid>
<% if (m_Rows == 0) { %>
<p>No messages were found.</p>
<% } %>
