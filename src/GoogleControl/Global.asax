<%@ Application Codebehind="Global.asax.cs" Inherits="GoogleControl.Global" %>
