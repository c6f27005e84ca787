<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.AllowList" %>
<%@ Register TagPrefix="mm" TagName="FooterMenu" Src="FooterMenu.ascx" %>
<html>
<head>
<title>Spam Quarantine Management - Safe senders</title>
<script type="text/javascript" src="MMWebMail.js"></script>
<script type="text/javascript"><%=blockList%></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2><asp:Label id="Label4" runat="server">Safe senders</asp:Label></h2>
<p><asp:Label id="Label2" runat="server">Safe senders of:</asp:Label>
<asp:DropDownList id="addressDropDownList" runat="server" AutoPostBack="true" /></p>
<asp:Panel id="Panel1" runat="server">
<p><asp:Label id="Label1" runat="server" /></p>
<p><asp:Label id="messageLabel" runat="server">Address or domain (*@example.com):</asp:Label>
<asp:TextBox id="addressTextBox" runat="server" Columns="35" />
<asp:Button id="addNever" runat="server" Text="Add" />
<asp:RegularExpressionValidator id="emailValidate" runat="server" ControlToValidate="addressTextBox" Display="Dynamic" /></p>
<p><asp:ListBox id="neverBlockList" runat="server" SelectionMode="Multiple" Rows="8" Width="300" /></p>
<p><asp:Button id="editNever" runat="server" Text="Edit" />
<asp:Button id="removeNever" runat="server" Text="Remove" /></p>
</asp:Panel>
<mm:FooterMenu id="footerMenu" runat="server" Pageid="allow" />
</form>
</body>
</html>
