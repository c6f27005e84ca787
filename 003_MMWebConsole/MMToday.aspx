<%@ Page language="c#" AutoEventWireup="false" Inherits="MMWebConsole.MMToday" %>
<%@ Import Namespace="MMWebInterface" %>
<%@ Import Namespace="MMWebConsole" %>
<html>
<head>
<title>Today</title>
<link rel="stylesheet" href="MMWebConsole.css">
<script type="text/javascript">
// Shows or hides one section: flips its hidden field and posts the page back.
function ToggleSection(name)
{
	var field = document.forms[0].elements[name];
	field.value = (field.value == "true") ? "false" : "true";
	document.forms[0].submit();
}
</script>
</head>
<body>
<form id="frmToday" method="post" runat="server">
<input type="hidden" name="hideServerSummary" value="<%= m_hideServerSummary.ToString().ToLower() %>">
<input type="hidden" name="hideMailStatistics" value="<%= m_hideMailStatistics.ToString().ToLower() %>">
<input type="hidden" name="hideBlockedContent" value="<%= m_hideBlockedContent.ToString().ToLower() %>">
<input type="hidden" name="hideQuarantineFolders" value="<%= m_hideQuarantineFolders.ToString().ToLower() %>">
<input type="hidden" name="hideBlockedPolicy" value="<%= m_hideBlockedPolicy.ToString().ToLower() %>">
<input type="hidden" name="hideLicenseInfo" value="<%= m_hideLicenseInfo.ToString().ToLower() %>">

<h2><img src="images/th_welcome.gif" alt=""> Today</h2>
<p>Statistics for <%= DateTime.Now.ToString("D") %>. Configuration last saved <%= m_configTimeStamp.ToString("F") %>.</p>

<h3 id="ServerSummary"><a href="javascript:ToggleSection('hideServerSummary')"><%= m_hideServerSummary ? "[+]" : "[-]" %></a> Server Summary</h3>
<% if (!m_hideServerSummary) { %>
<p><%= m_servers.Count %> server(s), <%= m_numErrorServers %> with errors.</p>
<table border="1" cellspacing="0" cellpadding="3">
<tr><th></th><th>Server</th><th>State</th><th>Errors</th></tr>
<% foreach (MMServerInfo server in m_servers) { %>
<tr>
<td><img src="<%= new MMServerInfoEX(server).IconType %>" alt=""></td>
<td><a href="Server.aspx?ServerId=<%= server.ServerId %>"><%= Server.HtmlEncode(server.ServerName) %></a></td>
<td<%= HasError(server) ? " style=\"color: red;\"" : "" %>><%= Server.HtmlEncode(GetServerState(server)) %><%= server.ConfigTimeStamp != m_configTimeStamp ? "<br>Configuration is out of date" : "" %></td>
<td><% foreach (string error in GetServerErrors(server)) { %><%= Server.HtmlEncode(error) %><br><% } %></td>
</tr>
<% } %>
</table>
<% } %>

<h3 id="MailStatistics"><a href="javascript:ToggleSection('hideMailStatistics')"><%= m_hideMailStatistics ? "[+]" : "[-]" %></a> Mail Statistics</h3>
<% if (!m_hideMailStatistics) { %>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td>Messages received</td><td><%= m_stats.MsgsIn %></td></tr>
<tr><td>Messages sent</td><td><%= m_stats.MsgsOut %></td></tr>
<tr><td>Total messages</td><td><%= m_stats.MsgsTotal %></td></tr>
</table>
<% } %>

<h3 id="BlockedContent"><a href="javascript:ToggleSection('hideBlockedContent')"><%= m_hideBlockedContent ? "[+]" : "[-]" %></a> Blocked Content</h3>
<% if (!m_hideBlockedContent) { %>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td>Spam</td><td><%= m_stats.MsgsSpam %></td></tr>
<tr><td>Viruses</td><td><%= m_stats.MsgsVirus %></td></tr>
<tr><td>Quarantined</td><td><%= m_stats.NumQuarantined %></td></tr>
<tr><td>Quarantines per message</td><td><%= m_stats.NumQuarantinedPerMsg %></td></tr>
<tr><td>Spam definitions version</td><td><%= Server.HtmlEncode(m_spamCensorVersion) %></td></tr>
<tr><td>Last definitions update</td><td><%= Server.HtmlEncode(m_spamCensorLastUpdate) %></td></tr>
<tr><td>Last check for updates</td><td<%= m_spamCensorUpdateFailed ? " style=\"color: red;\"" : "" %>><%= Server.HtmlEncode(m_spamCensorLastChk) %></td></tr>
</table>
<% } %>

<h3 id="QuarantineFolders"><a href="javascript:ToggleSection('hideQuarantineFolders')"><%= m_hideQuarantineFolders ? "[+]" : "[-]" %></a> Quarantine Folders</h3>
<% if (!m_hideQuarantineFolders) { %>
<table border="1" cellspacing="0" cellpadding="3">
<tr><th>Folder</th><th>Messages today</th></tr>
<% foreach (MMStatsCount folder in m_stats.Folders) { %>
<tr><td><%= Server.HtmlEncode(folder.Name) %></td><td style="<%= m_countMessageStyle %>"><%= folder.Count %></td></tr>
<% } %>
</table>
<% } %>

<h3 id="BlockedPolicy"><a href="javascript:ToggleSection('hideBlockedPolicy')"><%= m_hideBlockedPolicy ? "[+]" : "[-]" %></a> Blocked by Policy</h3>
<% if (!m_hideBlockedPolicy) { %>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td>Blacklisted hosts</td><td><%= m_hostBlacklisted %></td></tr>
<tr><td>Local policies</td><td><%= m_localPolicies %></td></tr>
<tr><td>Relay attempts</td><td><%= m_relayAttempts %></td></tr>
<tr><td>Denial of service attacks</td><td><%= m_dosBlocked %></td></tr>
<tr><td>Directory harvest attacks</td><td><%= m_dhaBlocked %></td></tr>
</table>
<% } %>

<h3 id="LicenseInfo"><a href="javascript:ToggleSection('hideLicenseInfo')"><%= m_hideLicenseInfo ? "[+]" : "[-]" %></a> License Information</h3>
<% if (!m_hideLicenseInfo) { %>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td>Licensed users</td><td><%= m_licenseDetails.Users %></td></tr>
<tr><td>Users seen</td><td><%= m_userCount %></td></tr>
<tr><td>License expires</td><td style="<%= m_licenseExpiryStyle %>"><%= m_licenseExpiry %></td></tr>
</table>
<% } %>
</form>
</body>
</html>
