<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebMail.WebForm1" %>
<%@ Register TagPrefix="mm" TagName="FooterMenu" Src="FooterMenu.ascx" %>
<html>
<head>
<title>Spam Quarantine Management - Blocked mail</title>
<script type="text/javascript" src="MMWebMail.js"></script>
</head>
<body>
<form id="blockedMailForm" method="post" runat="server">
<p><asp:HyperLink id="homeImageHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Home</asp:HyperLink> |
<asp:HyperLink id="mainMenuHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink> |
<asp:HyperLink id="logoutHyperlink" runat="server">Log out</asp:HyperLink></p>
<h2><asp:Label id="Label1" runat="server">Blocked mail</asp:Label></h2>
<p><asp:Label id="Label10" runat="server">Mail for:</asp:Label>
<asp:DropDownList id="addressDropDownList" runat="server" AutoPostBack="true" />
<asp:Label id="Label11" runat="server">Folder:</asp:Label>
<asp:DropDownList id="folderDropdownlist" runat="server" AutoPostBack="true" /></p>
<p><span id="addSpan"><asp:ImageButton id="safeSendersImageButton" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="safeSendersLinkButton" runat="server">Add to Safe Senders and release</asp:LinkButton></span> |
<asp:ImageButton id="unblockImagebutton" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="unblockLinkButton" runat="server">Release</asp:LinkButton> |
<asp:ImageButton id="deleteImagebutton" runat="server" ImageUrl="Images/blank.gif" AlternateText="" />
<asp:LinkButton id="deleteLinkButton" runat="server">Delete</asp:LinkButton></p>
<asp:DataList id="mailDataList" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
	<HeaderTemplate><table border="1" cellpadding="3" width="100%"><tr>
		<th></th>
		<th><asp:LinkButton runat="server" CommandName="attachmentSort">Att.</asp:LinkButton></th>
		<th><asp:LinkButton runat="server" CommandName="fromSort">From</asp:LinkButton></th>
		<th><asp:LinkButton runat="server" CommandName="toSort">To</asp:LinkButton></th>
		<th><asp:LinkButton runat="server" CommandName="subjectSort">Subject</asp:LinkButton></th>
		<th><asp:LinkButton runat="server" CommandName="dateSort">Date</asp:LinkButton></th>
		<th><asp:LinkButton runat="server" CommandName="sizeSort">Size</asp:LinkButton></th>
	</tr></HeaderTemplate>
	<ItemTemplate><tr>
		<td><asp:CheckBox id="selectCheckBox" runat="server" /></td>
		<td><%# ((bool)DataBinder.Eval(Container.DataItem, "HasAttachments")) ? "@" : "" %></td>
		<td><%# Server.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Sender")) %></td>
		<td><%# Server.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Recipient")) %></td>
		<td><asp:LinkButton runat="server" CommandName="showMessage" ToolTip='<%# DataBinder.Eval(Container.DataItem, "Body") %>'><%# DataBinder.Eval(Container.DataItem, "Subject") %></asp:LinkButton></td>
		<td><%# DataBinder.Eval(Container.DataItem, "TimeArrived") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "DisplaySize") %></td>
	</tr></ItemTemplate>
	<FooterTemplate></table></FooterTemplate>
</asp:DataList>
<input type="hidden" id="hidBodyHidden" runat="server" />
<p><asp:HyperLink id="pageLinkPrev" runat="server">&lt; Previous</asp:HyperLink>
<asp:HyperLink id="pageLink1" runat="server" /> <asp:HyperLink id="pageLink2" runat="server" />
<asp:HyperLink id="pageLink3" runat="server" /> <asp:HyperLink id="pageLink4" runat="server" />
<asp:HyperLink id="pageLink5" runat="server" /> <asp:HyperLink id="pageLink6" runat="server" />
<asp:HyperLink id="pageLink7" runat="server" /> <asp:HyperLink id="pageLink8" runat="server" />
<asp:HyperLink id="pageLink9" runat="server" /> <asp:HyperLink id="pageLink10" runat="server" />
<asp:HyperLink id="pageLinkNext" runat="server">Next &gt;</asp:HyperLink></p>
<mm:FooterMenu id="footerMenu" runat="server" Pageid="review" />
</form>
</body>
</html>
