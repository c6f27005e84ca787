<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Register2" %>
<html>
<head>
<title>Spam Quarantine Management - Password sent</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="Default.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="loginHyperlink" runat="server" NavigateUrl="Default.aspx">Log in</asp:HyperLink></p>
<h2>Password sent</h2>
<p><asp:Label id="Label2" runat="server">A new password has been sent to your email address. Use it to log in.</asp:Label></p>
<p><asp:Button id="submitButton" runat="server" Text="Log in" /></p>
</form>
</body>
</html>
