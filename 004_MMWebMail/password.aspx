<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.password" %>
<%@ Register TagPrefix="mm" TagName="FooterMenu" Src="FooterMenu.ascx" %>
<html>
<head>
<title>Spam Quarantine Management - Change password</title>
<script type="text/javascript" src="MMWebMail.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2><asp:Label id="Label4" runat="server">Change password</asp:Label></h2>
<table>
<tr><td><asp:Label id="Label1" runat="server">Old password:</asp:Label></td>
	<td><asp:TextBox id="oldPWTextBox" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label id="Label2" runat="server">New password:</asp:Label></td>
	<td><asp:TextBox id="newPWTextBox" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label id="Label3" runat="server">Confirm new password:</asp:Label></td>
	<td><asp:TextBox id="confirmNewTextBox" runat="server" TextMode="Password" /></td></tr>
<tr><td></td><td><asp:Button id="changeButton" runat="server" Text="Change password" /></td></tr>
</table>
<p><asp:Label id="messageLabel" runat="server" ForeColor="Red" Visible="false" /></p>
<mm:FooterMenu id="footerMenu" runat="server" Pageid="changePW" />
</form>
</body>
</html>
