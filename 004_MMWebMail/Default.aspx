<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.Start" %>
<html>
<head>
<title>Spam Quarantine Management - Log in</title>
<script type="text/javascript">
function ShowError()
{
	var text = document.getElementById("errorTextHidden").value;
	document.getElementById("errorText").innerHTML = text.replace(/&/g, "&amp;").replace(/</g, "&lt;");
}
</script>
</head>
<body onload="ShowError()">
<form id="Form1" method="post" runat="server">
<h2><asp:Label id="Label1" runat="server">Spam Quarantine Management</asp:Label></h2>
<table>
<tr><td valign="top">
	<table>
	<tr><td><asp:Label id="Label2" runat="server">Email address:</asp:Label></td>
		<td><asp:TextBox id="emailTextBox" runat="server" Columns="35" /></td></tr>
	<tr><td><asp:Label id="Label3" runat="server">Password:</asp:Label></td>
		<td><asp:TextBox id="passwordTextBox" runat="server" TextMode="Password" Columns="35" /></td></tr>
	<tr><td></td><td><asp:CheckBox id="savePassword" runat="server" Text="Remember me on this computer" /></td></tr>
	<tr><td></td><td><asp:Button id="submitButton" runat="server" Text="Log in" /></td></tr>
	</table>
	<p id="errorText" style="color: red"></p>
	<input type="hidden" id="errorTextHidden" runat="server" />
	<p><asp:Label id="Label10" runat="server">First time here?</asp:Label>
		<asp:Button id="Button1" runat="server" Text="Register" /></p>
	<p><asp:Label id="Label11" runat="server">Forgotten your password?</asp:Label>
		<asp:Button id="Button2" runat="server" Text="Request new password" /></p>
</td>
<td valign="top" width="350"><asp:Label id="Label5" runat="server" /></td></tr>
</table>
<p><asp:Label id="Label12" runat="server">Blocked mail addressed to you is held in quarantine until you release or delete it.</asp:Label></p>
<p><asp:Label id="versionLabel" runat="server" /></p>
</form>
</body>
</html>
