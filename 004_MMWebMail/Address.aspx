<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Address" %>
<%@ Register TagPrefix="mm" TagName="FooterMenu" Src="FooterMenu.ascx" %>
<html>
<head>
<title>Spam Quarantine Management - Alternate addresses</title>
<script type="text/javascript" src="MMWebMail.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2><asp:Label id="Label1" runat="server">Alternate addresses</asp:Label></h2>
<p><asp:Label id="Label2" runat="server">Mail to these addresses is yours to review. A new address is added once you confirm it through the mail sent to it.</asp:Label></p>
<p><asp:Label id="messageLabel" runat="server">Alternate email address:</asp:Label>
<asp:TextBox id="addressTextBox" runat="server" Columns="35" />
<asp:Button id="addButton" runat="server" Text="Add" />
<asp:Label id="exampleLabel" runat="server">(someone@example.com)</asp:Label>
<asp:RegularExpressionValidator id="emailValidate" runat="server" ControlToValidate="addressTextBox" Display="Dynamic" /></p>
<p><asp:ListBox id="emailListBox" runat="server" SelectionMode="Multiple" Rows="8" Width="300" /></p>
<p><asp:Button id="removeButton" runat="server" Text="Remove" /></p>
<mm:FooterMenu id="footerMenu" runat="server" Pageid="alternate" />
</form>
</body>
</html>
