using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Net;
using System.Text;

namespace GoogleControl
{
	/// <summary>
	/// Descripción breve de ControlCss.
	/// </summary>
	public partial class ControlCss : System.Web.UI.Page
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void Page_Init(object sender, EventArgs e)
		{
			//
			// CODEGEN: llamada necesaria para el Diseñador de Web Forms de ASP.NET.
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Método necesario para admitir el Diseñador, no se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
		}

		
		public void include()
		{
			String referer = (String) Session["referer"];
			if (referer==null) return;
			
			RefererItem item = (RefererItem) Global.pages[referer];
			if (item==null || item.css==null) return;
			WebRequest wr=WebRequest.Create(item.css);
			WebResponse wresp=wr.GetResponse(); 
			StreamReader sr=new StreamReader(wresp.GetResponseStream(), Encoding.UTF8); 
			int BUFSIZE=1024;
			char[] cbuf=new char[BUFSIZE];
			int rlen=0; 
			rlen=sr.Read(cbuf, 0, BUFSIZE); 
			while(rlen>0) { 
				Response.Write(cbuf,0,rlen);
				rlen=sr.Read(cbuf, 0, BUFSIZE); } 
			wresp.Close();
		}
	}
}
