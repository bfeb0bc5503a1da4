<%@ Application Codebehind="Global.asax.cs" Inherits="MVC_Project.MvcApplication" Language="C#" %>
