<%@ Control Language="C#" AutoEventWireup="false" Inherits="MMWebMail.FooterMenu" %>
<hr />
<p>
<asp:HyperLink id="homeHyperlink" runat="server" NavigateUrl="MainMenu.aspx">Main menu</asp:HyperLink><asp:Label id="homeLabel" runat="server" Visible="false">Main menu</asp:Label>
<asp:Label id="Label2" runat="server"> | </asp:Label>
<asp:HyperLink id="reviewHyperlink" runat="server" NavigateUrl="Blocked.aspx">Review blocked mail</asp:HyperLink><asp:Label id="reviewLabel" runat="server" Visible="false">Review blocked mail</asp:Label>
<asp:Label id="Label4" runat="server"> | </asp:Label>
<asp:HyperLink id="allowHyperlink" runat="server" NavigateUrl="AllowList.aspx">Safe senders</asp:HyperLink><asp:Label id="allowLabel" runat="server" Visible="false">Safe senders</asp:Label>
<asp:Label id="Label5" runat="server"> | </asp:Label>
<asp:HyperLink id="blockHyperlink" runat="server" NavigateUrl="BlockList.aspx">Blocked senders</asp:HyperLink><asp:Label id="blockLabel" runat="server" Visible="false">Blocked senders</asp:Label>
<asp:Label id="Label7" runat="server"> | </asp:Label>
<asp:HyperLink id="alternateHyperlink" runat="server" NavigateUrl="Address.aspx">Alternate addresses</asp:HyperLink><asp:Label id="alternateLabel" runat="server" Visible="false">Alternate addresses</asp:Label>
<asp:Label id="Label8" runat="server"> | </asp:Label>
<asp:HyperLink id="delegateHyperlink" runat="server" NavigateUrl="Delegate.aspx">Delegates</asp:HyperLink><asp:Label id="delegateLabel" runat="server" Visible="false">Delegates</asp:Label>
<asp:Label id="Label3" runat="server"> | </asp:Label>
<asp:HyperLink id="changePWHyperlink" runat="server" NavigateUrl="Password.aspx" /><asp:Label id="changePWLabel" runat="server" Visible="false" />
<asp:Label id="Label9" runat="server"> | </asp:Label>
<asp:HyperLink id="logOutHyperlink2" runat="server">Log out</asp:HyperLink>
</p>
