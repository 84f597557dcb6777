<%@ Page language="c#" Codebehind="ControlClient.cs" AutoEventWireup="true" Inherits="GoogleControl.ControlClient" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>ControlClient</title>
	</HEAD>
	<body>
		<% include("http://" + Request.ServerVariables["HTTP_HOST"] + ResolveUrl("GoogleForm.aspx")); %>
	</body>
</HTML>
