<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Tree" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="Microsoft.Web.UI.WebControls" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
	<title>Tree</title>
	<link rel="stylesheet" href="MMWebConsole.css">
	<script type="text/javascript">
		// Selects the node at a comma-separated path of node texts below the root (called by the
		// content pages as parent.Tree.SyncTree(path)).
		function SyncTree(path)
		{
			document.forms[0].hidGoTo.value = path;
			<%= Page.ClientScript.GetPostBackEventReference(TreeView1, "syncit") %>;
		}
<% if (m_refreshContents && m_ContentsURL != null) { %>
		parent.frmMails.location.href = "<%= m_ContentsURL %>";
<% } %>
	</script>
</head>
<body class="tree">
	<form id="frmTree" method="post" runat="server">
		<input type="hidden" name="hidGoTo" value="">
		<iewc:TreeView id="TreeView1" runat="server" />
	</form>
</body>
</html>
