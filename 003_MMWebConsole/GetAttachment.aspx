<%@ Page Language="C#" AutoEventWireup="false" Inherits="MMWebConsole.GetAttachment" %>
