<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.Main" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Frameset//EN">
<html>
<head>
	<title>Web Console</title>
</head>
<frameset rows="60,*" border="0" frameborder="0">
	<frame name="Top" src="Top.aspx" scrolling="no" noresize>
	<frameset cols="260,*">
		<frame name="Tree" src="tree.aspx">
		<frame name="frmMails" src="blank.htm">
	</frameset>
</frameset>
</html>
