<%@ Page language="c#" Codebehind="GoogleInclude.aspx.cs" AutoEventWireup="true" Inherits="GoogleControl.GoogleInclude" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>GoogleInclude</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<table>
				<tr>
					<td><asp:Label id="title" runat="server">Search</asp:Label></td>
				</tr>
				<tr>
					<td><asp:TextBox id="term" runat="server"></asp:TextBox>
						<asp:Button id="search" runat="server" Text="Search"></asp:Button>
						<asp:Button id="clear" runat="server" Text="Clear"></asp:Button></td>
				</tr>
				<tr>
					<td><asp:DataGrid id="result" runat="server" AutoGenerateColumns="False" DataKeyField="Key">
							<Columns>
								<asp:ButtonColumn DataTextField="Title" HeaderText="Title" CommandName="Select"></asp:ButtonColumn>
								<asp:BoundColumn DataField="URL" HeaderText="URL"></asp:BoundColumn>
							</Columns>
						</asp:DataGrid></td>
				</tr>
				<tr>
					<td><asp:DataGrid id="detail" runat="server"></asp:DataGrid></td>
				</tr>
				<tr>
					<td><asp:Label id="copyright" runat="server">Powered by Google</asp:Label></td>
				</tr>
			</table>
		</form>
	</body>
</HTML>
