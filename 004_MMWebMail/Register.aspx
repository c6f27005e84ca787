<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Register" %>
<html>
<head>
<title>Spam Quarantine Management - Register</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="Default.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="loginHyperlink" runat="server" NavigateUrl="Default.aspx">Log in</asp:HyperLink></p>
<h2><asp:Label id="Label1" runat="server">Register or request a new password</asp:Label></h2>
<p><asp:Label id="Label3" runat="server">Enter your email address. A new password will be sent to it.</asp:Label></p>
<p><asp:TextBox id="emailTextBox" runat="server" Columns="35" />
<asp:Button id="submitButton" runat="server" Text="Send password" /></p>
<p><asp:Label id="failedLabel" runat="server" ForeColor="Red" Visible="false" /></p>
</form>
</body>
</html>
