<%@ Application Codebehind="Global.asax.cs" Inherits="Helpdesk.WebUI.MvcApplication" Language="C#" %>
