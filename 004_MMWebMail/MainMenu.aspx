<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.MainMenu" %>
<%@ Register TagPrefix="mm" TagName="FooterMenu" Src="FooterMenu.ascx" %>
<html>
<head>
<title>Spam Quarantine Management - Main menu</title>
<script type="text/javascript" src="MMWebMail.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2><asp:Label id="Label1" runat="server">Main menu</asp:Label></h2>
<p><asp:Label id="loggedOnAsLabel" runat="server" /></p>
<p><asp:Label id="Label2" runat="server">What would you like to do?</asp:Label></p>
<table>
<tr><td><asp:ImageButton id="revBlockedImageButton" runat="server" ImageUrl="Images/RevBlockedMail_off.gif" AlternateText="" /></td>
	<td><asp:LinkButton id="revBlockedLinkButton" runat="server">Review my blocked mail</asp:LinkButton></td></tr>
<tr><td><asp:ImageButton id="editSafeImageButton" runat="server" ImageUrl="Images/EditSafeSenders_off.gif" AlternateText="" /></td>
	<td><asp:LinkButton id="editSafeLinkButton" runat="server">Edit my Safe Senders list</asp:LinkButton>
	<asp:Label id="Label13" runat="server">(mail from these addresses is never blocked)</asp:Label></td></tr>
<tr><td><asp:ImageButton id="editBlockedImageButton" runat="server" ImageUrl="Images/EditBlockSenders_off.gif" AlternateText="" /></td>
	<td><asp:LinkButton id="editBlockedLinkButton" runat="server">Edit my Blocked Senders list</asp:LinkButton>
	<asp:Label id="Label14" runat="server">(mail from these addresses is always blocked)</asp:Label></td></tr>
<tr><td><asp:ImageButton id="addAlternateImageButton" runat="server" ImageUrl="Images/AddEmail_off.gif" AlternateText="" /></td>
	<td><asp:LinkButton id="addAlternateLinkButton" runat="server">Add my alternate email addresses</asp:LinkButton>
	<asp:Label id="Label15" runat="server">(review the mail of all my addresses)</asp:Label></td></tr>
<tr><td><asp:ImageButton id="letOtherImageButton" runat="server" ImageUrl="Images/LetUser_off.gif" AlternateText="" /></td>
	<td><asp:LinkButton id="letOtherLinkButton" runat="server">Let another person manage my blocked mail</asp:LinkButton>
	<asp:Label id="Label16" runat="server">(delegates)</asp:Label></td></tr>
<tr><td><asp:ImageButton id="changePasswordImageButton" runat="server" ImageUrl="Images/ChangePsswd_off.gif" AlternateText="" /></td>
	<td><asp:LinkButton id="changePasswordLinkButton" runat="server" />
	<asp:Label id="changePasswordLabel" runat="server">(choose a password of your own)</asp:Label></td></tr>
</table>
<p><asp:Label id="Label17" runat="server">Blocked mail is deleted automatically after some time.</asp:Label></p>
<mm:FooterMenu id="footerMenu" runat="server" Pageid="home" />
<p><asp:Label id="versionLabel" runat="server" /></p>
</form>
</body>
</html>
