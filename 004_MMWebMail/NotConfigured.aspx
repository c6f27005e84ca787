<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.NotConfigured" %>
<html>
<head>
<title>Spam Quarantine Management - Not configured</title>
</head>
<body>
<h2><asp:Label id="Label1" runat="server">Not configured</asp:Label></h2>
<p><asp:Label id="errorMessageLabel" runat="server">This site has not been configured yet. Configure it with the web components configuration tool.</asp:Label></p>
</body>
</html>
