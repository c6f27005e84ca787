<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Error" %>
<html>
<head>
<title>Spam Quarantine Management - Error</title>
<script type="text/javascript" src="MMWebMail.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2><asp:Label id="Label1" runat="server">Error</asp:Label></h2>
<p><asp:Label id="messageProperties" runat="server">The following error occurred:</asp:Label></p>
<p><asp:Label id="errorMessageLabel" runat="server" ForeColor="Red" /></p>
<p><asp:HyperLink id="changePWHyperlink" runat="server" NavigateUrl="Password.aspx">Change password</asp:HyperLink>
<asp:Label id="Label2" runat="server"> | </asp:Label>
<asp:HyperLink id="logOutHyperlink2" runat="server" NavigateUrl="default.aspx?LogOut=true">Log out</asp:HyperLink>
<asp:Label id="Label3" runat="server" /></p>
</form>
</body>
</html>
