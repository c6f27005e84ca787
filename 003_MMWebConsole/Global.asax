<%@ Application Language="C#" Inherits="MMWebConsole.Global" %>
