<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.ReleaseOptions" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title><%= m_title %></title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript">
		// Deleting needs the delete flag; a fingerprint only applies to a release or delete.
		function ActionChanged()
		{
			var form = document.forms[0];
			if (form.processAction[1].checked && !form.chkDelete.disabled)
				form.chkDelete.checked = true;
			form.chkAddFingerprint.disabled = form.processAction[2].checked;
			form.chkAddImageOnly.disabled = form.processAction[2].checked || !form.chkAddFingerprint.checked;
		}

		// The recipient boxes only count when processing for selected recipients.
		function RecipientsChanged()
		{
			var form = document.forms[0];
			for (var i = 0; form.elements["chkRecipients" + i]; i++)
				form.elements["chkRecipients" + i].disabled = !form.chkRecipients.checked;
		}
	</script>
</head>
<body onload="ActionChanged()">
<form id="frmReleaseOptions" method="post" runat="server">
	<input type="hidden" name="hidMsgId" value="<%= Server.HtmlEncode(m_MsgList) %>">
	<input type="hidden" name="hidDelMsg" value="<%= m_mustDeleteParked %>">

	<h2><%= m_title %></h2>

	<p>
		<input type="radio" name="processAction" id="actRelease" value="0" checked onclick="ActionChanged()">
		<label for="actRelease">Release: deliver the message(s) to the recipients</label><br>
		<input type="radio" name="processAction" id="actDelete" value="1" onclick="ActionChanged()"<%= m_noDelete ? " disabled" : "" %>>
		<label for="actDelete">Delete the message(s)</label><br>
		<input type="radio" name="processAction" id="actPassThrough" value="2" onclick="ActionChanged()"<%= m_noPassThrough ? " disabled" : "" %>>
		<label for="actPassThrough">Pass through: process the message(s) with the remaining rules</label>
	</p>
	<p>
		<input type="checkbox" name="chkDelete" id="chkDelete"<%= m_mustDelete ? " checked disabled" : m_noDelete ? " disabled" : "" %>>
		<label for="chkDelete">Delete the message(s) from the quarantine after processing</label><br>
		<input type="checkbox" name="chkAddFingerprint" id="chkAddFingerprint" onclick="ActionChanged()">
		<label for="chkAddFingerprint">Add a fingerprint of the message(s) so that copies are not quarantined again</label><br>
		&nbsp;&nbsp;&nbsp;<input type="checkbox" name="chkAddImageOnly" id="chkAddImageOnly">
		<label for="chkAddImageOnly">Fingerprint images only</label>
	</p>
<% if (m_noRecipients > 1) { %>
	<p>
		<input type="checkbox" name="chkRecipients" id="chkRecipients" onclick="RecipientsChanged()">
		<label for="chkRecipients">Process for the selected recipients only:</label><br>
<% for (m_count = 0; m_count < m_noRecipients; m_count++) { %>
		&nbsp;&nbsp;&nbsp;<input type="checkbox" name="chkRecipients<%= m_count %>" id="chkRecipients<%= m_count %>" disabled>
		<label for="chkRecipients<%= m_count %>"><%= Server.HtmlEncode(m_Recipients[m_count]) %></label><br>
<% } %>
	</p>
<% } %>
	<p>
		<input type="button" class="ActionBtn" value="OK" onclick="<%= ClientScript.GetPostBackEventReference(this, "") %>">
		<input type="button" class="ActionBtn" value="Cancel" onclick="history.back()">
	</p>
</form>
</body>
</html>
