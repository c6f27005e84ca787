<%@ Page language="c#" AutoEventWireup="false" Inherits="MMWebConsole.Domain" %>
<%@ Import Namespace="MMWebInterface" %>
<html>
<head>
<title>Queued Domain</title>
<link rel="stylesheet" href="MMWebConsole.css">
<script type="text/javascript">
// Posts the page back to kill the ticked messages ("killmsg" or "killmsg_notify").
function KillMessages(action)
{
	var form = document.forms[0];
	var boxes = form.elements["chkMail"], ticked = false;
	if (boxes && boxes.length == undefined) boxes = [boxes];
	for (var i = 0; boxes && i < boxes.length; i++) ticked = ticked || boxes[i].checked;
	if (!ticked) { alert("Select at least one message first."); return; }
	form.elements["hidAction"].value = action;
	form.submit();
}
</script>
</head>
<body>
<form id="frmDomain" method="post" action="domain.aspx?serverId=<%= m_serverId %>&amp;domainName=<%= Server.UrlEncode(m_domainName) %>&amp;specialRoute=<%= m_specialRoute %>">
<input type="hidden" name="hidAction" value="">
<h2><img src="images/queued_domains.gif" alt=""> <%= Server.HtmlEncode(m_details.DomainName) %></h2>
<p><a href="Server.aspx?ServerId=<%= m_serverId %>&amp;ServiceId=-1">Back to the queued domains</a></p>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td>Special route</td><td><%= m_specialRoute ? "Yes" : "No" %></td></tr>
<tr><td>Retries</td><td><%= m_details.Retries %></td></tr>
<tr><td>Next retry</td><td><%= m_details.StringRetryTime %></td></tr>
<tr><td>Active threads</td><td><%= m_details.ActiveThreads %></td></tr>
<tr><td>Last error</td><td><%= Server.HtmlEncode(m_details.LastError) %></td></tr>
</table>

<h3>MX Records</h3>
<table border="1" cellspacing="0" cellpadding="3">
<tr><th>Name</th><th>Type</th><th>Priority</th><th>Time to Live</th><th>Addresses</th></tr>
<% foreach (MMMXDetails mx in m_details.MXDetails) { %>
<tr><td><%= Server.HtmlEncode(mx.Name) %></td><td><%= MXTypeStr(mx.Type) %></td><td><%= mx.Priority %></td><td><%= mx.TimeToLiveString %></td><td><%= GetAddressString(mx) %></td></tr>
<% } %>
</table>

<h3>Queued Messages</h3>
<p>
<input type="button" value="Kill Message" onclick="KillMessages('killmsg')">
<input type="button" value="Kill Message and Notify Sender" onclick="KillMessages('killmsg_notify')">
</p>
<table border="1" cellspacing="0" cellpadding="3">
<tr><th></th><th>Message</th><th>Sender</th><th>Recipient</th><th>Subject</th><th>Size</th><th>Arrived</th></tr>
<% foreach (Message msg in m_details.Messages) { %>
<tr><td><input type="checkbox" name="chkMail" value="<%= Server.HtmlEncode(msg.MessageName) %>"></td>
<td><%= Server.HtmlEncode(msg.MessageName) %></td><td><%= Server.HtmlEncode(msg.Sender) %></td><td><%= Server.HtmlEncode(msg.Recipient) %></td>
<td><%= Server.HtmlEncode(msg.Subject) %></td><td><%= msg.DisplaySize %></td><td><%= msg.TimeArrived.ToString("G") %></td></tr>
<% } %>
<% if (m_details.Messages.Length == 0) { %><tr><td colspan="7">There are no items to show in this view.</td></tr><% } %>
</table>
</form>
</body>
</html>
