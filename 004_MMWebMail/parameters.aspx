<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.parameters" %>
<html>
<head>
<title>Spam Quarantine Management - Parameters</title>
<script type="text/javascript" src="MMWebMail.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2>Parameters</h2>
<p><asp:Label id="detailsLabel" runat="server" /></p>
</form>
</body>
</html>
