<%@ Control Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Modules.FindMailOptions" %>
<%@ Import Namespace="MMWebInterface" %>
<script type="text/javascript">
	// Posts the search (hidMode 7) with the enclosing page's form.
	function FindMailSearch(button)
	{
		button.form.hidMode.value = 7;
		button.form.submit();
	}
</script>
<input type="hidden" name="from" value="<%= m_from %>">
<table cellpadding="3">
	<tr>
		<td>Subject contains:</td>
		<td><input type="text" name="txtSubject" size="40" value="<%= Server.HtmlEncode(m_searchParams.SearchParams.m_subject == null ? "" : m_searchParams.SearchParams.m_subject) %>">
			<input type="checkbox" name="chkBlankSubject" id="chkBlankSubject"<%= m_searchParams.MsgBlankSubject == 1 ? " checked" : "" %>>
			<label for="chkBlankSubject">Blank subject only</label></td>
	</tr>
	<tr>
		<td>Address:</td>
		<td><select name="cmbToFrom">
				<option value="1"<%= m_searchParams.MsgAddressFlag == 1 ? " selected" : "" %>>Recipient</option>
				<option value="2"<%= m_searchParams.MsgAddressFlag == 2 ? " selected" : "" %>>Sender</option>
				<option value="3"<%= m_searchParams.MsgAddressFlag == 3 ? " selected" : "" %>>Recipient and sender</option>
			</select>
			To: <input type="text" name="txtMailTo" size="25" value="<%= Server.HtmlEncode(m_searchParams.MsgAddressTo) %>">
			From: <input type="text" name="txtMailFrom" size="25" value="<%= Server.HtmlEncode(m_searchParams.MsgAddressFrom) %>"></td>
	</tr>
	<tr>
		<td>Arrived:</td>
		<td>
<% string[] arrival = { "At any time", "In the last day", "In the last 7 days", "Between" };
   for (m_count = 0; m_count < arrival.Length; m_count++) { %>
			<input type="radio" name="radArrival" id="radArrival<%= m_count %>" value="<%= m_count %>"<%= m_searchParams.MsgArrivalFlag == m_count ? " checked" : "" %>>
			<label for="radArrival<%= m_count %>"><%= arrival[m_count] %></label>
<% } %>
		</td>
	</tr>
<% string[] bounds = { "start", "end" };
   int[,] values = { { m_startDay, m_startMonth, m_startYear, m_startHour, m_startMin, m_startAm }, { m_endDay, m_endMonth, m_endYear, m_endHour, m_endMin, m_endAm } };
   for (int b = 0; b < 2; b++) { %>
	<tr>
		<td><%= b == 0 ? "From" : "To" %>:</td>
		<td><select name="<%= bounds[b] %>Day"><% for (m_count = 1; m_count <= 31; m_count++) { %><option<%= values[b, 0] == m_count ? " selected" : "" %>><%= m_count %></option><% } %></select>
			<select name="<%= bounds[b] %>Month"><% for (m_count = 1; m_count <= 12; m_count++) { %><option value="<%= m_count %>"<%= values[b, 1] == m_count ? " selected" : "" %>><%= System.Globalization.DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(m_count) %></option><% } %></select>
			<select name="<%= bounds[b] %>Year"><% for (m_count = DateTime.Now.Year - 10; m_count <= DateTime.Now.Year; m_count++) { %><option<%= values[b, 2] == m_count ? " selected" : "" %>><%= m_count %></option><% } %></select>
			<select name="<%= bounds[b] %>Hour"><% for (m_count = 1; m_count <= 12; m_count++) { %><option<%= values[b, 3] == m_count ? " selected" : "" %>><%= m_count %></option><% } %></select> :
			<select name="<%= bounds[b] %>Min"><% for (m_count = 0; m_count < 60; m_count++) { %><option value="<%= m_count %>"<%= values[b, 4] == m_count ? " selected" : "" %>><%= m_count.ToString("00") %></option><% } %></select>
			<select name="<%= bounds[b] %>Am"><option value="1"<%= values[b, 5] != 2 ? " selected" : "" %>>AM</option><option value="2"<%= values[b, 5] == 2 ? " selected" : "" %>>PM</option></select></td>
	</tr>
<% } %>
	<tr>
		<td>Size:</td>
		<td><select name="cmbMsgSize">
				<option value="1"<%= m_searchParams.MsgSizeFlag == 1 ? " selected" : "" %>>Any size</option>
				<option value="2"<%= m_searchParams.MsgSizeFlag == 2 ? " selected" : "" %>>Smaller than</option>
				<option value="3"<%= m_searchParams.MsgSizeFlag == 3 ? " selected" : "" %>>Larger than</option>
				<option value="4"<%= m_searchParams.MsgSizeFlag == 4 ? " selected" : "" %>>Between</option>
			</select>
			Min <input type="text" name="txtSizeMin" size="6" value="<%= m_searchParams.SearchParams.m_minSize / 1024 %>"> KB
			Max <input type="text" name="txtSizeMax" size="6" value="<%= m_searchParams.SearchParams.m_maxSize / 1024 %>"> KB</td>
	</tr>
	<tr>
		<td>Classification:</td>
		<td><select name="cmbClassification">
				<option value="0">All classifications</option>
<% foreach (MMClassification classification in m_classificationsToDisplay) { %>
				<option value="<%= classification.ID %>"<%= m_searchParams.SearchParams.m_classification == classification.ID ? " selected" : "" %>><%= Server.HtmlEncode(classification.Name) %></option>
<% } %>
			</select></td>
	</tr>
	<tr>
		<td>Folder:</td>
		<td><select name="cmbFolder">
<% foreach (FolderEntry entry in m_folderEntries) { %>
				<option value="<%= entry.id %>"<%= m_searchParams.SearchParams.m_folderId == entry.id ? " selected" : "" %>><%= entry.display %></option>
<% } %>
			</select></td>
	</tr>
	<tr>
		<td>Message name:</td>
		<td><input type="text" name="txtMsgName" size="30" value="<%= Server.HtmlEncode(m_searchParams.SearchParams.m_messageName == null ? "" : m_searchParams.SearchParams.m_messageName) %>"></td>
	</tr>
</table>
<p><input type="button" class="ActionBtn" value="<%= m_inResults == 1 ? "Search Again" : "Search" %>" onclick="FindMailSearch(this)"></p>
