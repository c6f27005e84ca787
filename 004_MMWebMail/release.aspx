<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Release" %>
<html>
<head>
<title>Spam Quarantine Management - Release</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h2>Release blocked mail</h2>
<p><asp:Label id="messageProperties" runat="server" /></p>
<p><a href="Default.aspx">Log in to review your blocked mail</a></p>
</form>
</body>
</html>
