<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.DisplayMsg" %>
<%@ Register TagPrefix="mm" TagName="FooterMenu" Src="FooterMenu.ascx" %>
<html>
<head>
<title>Spam Quarantine Management - Blocked message</title>
<script type="text/javascript" src="MMWebMail.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p><asp:HyperLink id="Hyperlink1" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="backHyperlink" runat="server" NavigateUrl="Blocked.aspx">Back to blocked mail</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<p><asp:ImageButton id="safeSendersImagebutton" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="safeSendersLinkButton" runat="server">Add to Safe Senders and release</asp:LinkButton> |
<asp:ImageButton id="unblockImagebutton" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="unblockLinkButton" runat="server">Release</asp:LinkButton> |
<asp:ImageButton id="deleteImagebutton" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="deleteLinkButton" runat="server">Delete</asp:LinkButton> |
<asp:ImageButton id="prevMsgImagebutton" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="prevMsgLinkbutton" runat="server">Previous</asp:LinkButton> |
<asp:ImageButton id="nextMsgImagebutton1" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="nextMsgLinkbutton" runat="server">Next</asp:LinkButton></p>
<asp:Label id="blockRefreshLabel" runat="server" />
<table>
<tr><td><b><asp:Label id="Label1" runat="server">From:</asp:Label></b></td><td><asp:Label id="fromLabel" runat="server" /></td></tr>
<tr><td><b><asp:Label id="Label2" runat="server">To:</asp:Label></b></td><td><asp:Label id="toLabel" runat="server" /></td></tr>
<tr><td><b><asp:Label id="Label3" runat="server">Subject:</asp:Label></b></td><td><asp:Label id="subjectLabel" runat="server" /></td></tr>
<tr><td><b><asp:Label id="Label4" runat="server">Date:</asp:Label></b></td><td><asp:Label id="dateLabel" runat="server" /></td></tr>
</table>
<p><asp:Image id="attachmentIcon" runat="server" ImageUrl="Images/blank.gif" Visible="false" />
<asp:Label id="attachmentLabel" runat="server" Visible="false">This message has attachments.</asp:Label></p>
<hr />
<div style="white-space: pre-wrap"><asp:Label id="bodyLabel" runat="server" /></div>
<hr />
<p><asp:HyperLink id="Hyperlink6" runat="server" NavigateUrl="Blocked.aspx">Blocked mail</asp:HyperLink> |
<asp:HyperLink id="changePWHyperlink" runat="server" NavigateUrl="Password.aspx">Change password</asp:HyperLink>
<asp:Label id="Label6" runat="server"> | </asp:Label>
<asp:HyperLink id="logOutHyperlink2" runat="server" NavigateUrl="default.aspx?LogOut=true">Log out</asp:HyperLink></p>
</form>
</body>
</html>
