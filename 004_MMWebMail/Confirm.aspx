<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Confirm" %>
<html>
<head>
<title>Spam Quarantine Management - Confirm</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2>Confirm</h2>
<p><asp:Label id="requestedLabel" runat="server">The following was requested:</asp:Label></p>
<p><asp:Label id="actionDescriptionLabel" runat="server" /></p>
<p><asp:Label id="doYouWantLabel" runat="server">Do you want to do this?</asp:Label></p>
<p><asp:Button id="submitButton" runat="server" Text="Yes" />
<asp:Button id="cancelButton" runat="server" Text="No" /></p>
</form>
</body>
</html>
