<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Lists" %>
<%@ Register TagPrefix="mm" TagName="FooterMenu" Src="FooterMenu.ascx" %>
<html>
<head>
<title>Spam Quarantine Management - Blocked senders</title>
<script type="text/javascript" src="MMWebMail.js"></script>
<script type="text/javascript"><%=allowList%></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2><asp:Label id="Label1" runat="server">Blocked senders</asp:Label></h2>
<p>Blocked senders of:
<asp:DropDownList id="addressDropDownList" runat="server" AutoPostBack="true" /></p>
<p><asp:Label id="Label4" runat="server" /></p>
<p><asp:Label id="messageLabel" runat="server">Address or domain:</asp:Label>
<asp:TextBox id="addressTextBox" runat="server" Columns="35" />
<asp:Button id="addAlways" runat="server" Text="Add" />
<asp:Label id="exampleLabel" runat="server">(for example someone@example.com or *@example.com)</asp:Label>
<asp:RegularExpressionValidator id="emailValidate" runat="server" ControlToValidate="addressTextBox" Display="Dynamic" /></p>
<p><asp:ListBox id="alwaysBlockList" runat="server" SelectionMode="Multiple" Rows="8" Width="300" /></p>
<p><asp:Button id="alwaysEdit" runat="server" Text="Edit" />
<asp:Button id="removeAlways" runat="server" Text="Remove" /></p>
<mm:FooterMenu id="footerMenu" runat="server" Pageid="block" />
</form>
</body>
</html>
