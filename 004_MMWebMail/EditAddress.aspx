<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.EditAddress" %>
<html>
<head>
<title>Spam Quarantine Management - Edit address</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:Label id="messageLabel" runat="server" />
<asp:TextBox id="addressTextBox" runat="server" Columns="35" />
<asp:Button id="submitButton" runat="server" Text="OK" />
<asp:RegularExpressionValidator id="emailValidate" runat="server" ControlToValidate="addressTextBox" Display="Dynamic" /></p>
</form>
</body>
</html>
