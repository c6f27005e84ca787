<%@ Application Language="C#" Inherits="MMWebMail.Global" %>
