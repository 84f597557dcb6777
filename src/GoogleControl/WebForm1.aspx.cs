/*
 * Code-behind for the search form, with the same search, select and clear flow as the include page
 * but keyed by the site that embeds it. The key comes from the session first, then from the "from"
 * query value that ControlClient.include appends when it fetches this page, and last from this
 * page's own URL. A key taken from the query is stored in the session. Settings are loaded only on
 * the first, non-postback request, trying the remote settings file first, and later handlers only
 * look the key up.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;



using System.Xml.Serialization;
using System.IO;

namespace GoogleControl
{
	/// <summary>
	/// Summary description for WebForm1.
	/// </summary>
	public partial class WebForm1 : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label title;
		protected System.Web.UI.WebControls.TextBox term;
		protected System.Web.UI.WebControls.Button search;
		protected System.Web.UI.WebControls.Label copyright;
		protected System.Web.UI.WebControls.DataGrid result;
		protected System.Web.UI.WebControls.DataGrid detail;
		protected System.Web.UI.WebControls.Button clear;
		
		private Label labStatus;
		private ArrayList results;
		private String bindError;

		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Postbacks skip initialize and rely on the entry cached under the same key on the
			// first request.
			if (!IsPostBack)
			{
				String path = Request.ServerVariables["PATH_TRANSLATED"];
				String referer = getReferer();
				Global.initialize(referer,path,true);
				
				RefererItem ri = (RefererItem) Global.pages[referer];
				if (ri.titleCss!=null) title.CssClass=ri.titleCss; 
				if (ri.copyrightCss!=null) copyright.CssClass=ri.copyrightCss;
		
				HtmlForm hf = getForm();
			
				resize(hf,referer,false);
			}
		}

		/// <summary>
		/// The session value wins, so once a "from" value has been seen, later postbacks without it
		/// keep the same key. Both the query value and the fallback are cut after their last '/',
		/// so "h/app/page.aspx" becomes "h/app/", and a value with no '/' gives null. Only a key
		/// taken from the query is saved to the session.
		/// </summary>
		private String getReferer()
		{
			String referer = (String) Session["referer"];
			if (referer!=null) return referer;
			
			referer = Request.QueryString["from"];
			if (referer==null)
			{
				referer = Request.ServerVariables["HTTP_HOST"] + Request.ServerVariables["URL"]; 
				int i = referer.LastIndexOf('/');
				if (i==-1) return null;			
				referer = referer.Substring(0,i+1);
			}
			else
			{
				int i = referer.LastIndexOf('/');
				if (i==-1) return null;			
				referer = referer.Substring(0,i+1);		
				Session.Add("referer",referer);
			}
			return referer;
		}
		
		private HtmlForm getForm()
		{
			System.Collections.IEnumerator e = this.Controls.GetEnumerator();			
			while (e.MoveNext()) 
			{
				Object o = e.Current;
				if (!(o is HtmlForm))  continue;
				
				HtmlForm hf = (HtmlForm)o;
				if (hf.ID.Equals("Form1")) return hf;
			}
			return null;
		}
		
		
		/// <summary>
		/// Does the same table rewrite as the include page, but takes the key from the caller
		/// instead of working it out again.
		/// </summary>
		private void resize(HtmlForm hf,String referer,bool toMax)
		{							
			RefererItem ri = (RefererItem) Global.pages[referer];
			if (ri.tableMinWidth==null || ri.tableMaxWidth==null || ri.tableCss==null) return;
			
			System.Collections.IEnumerator e = hf.Controls.GetEnumerator();			
			while (e.MoveNext()) 
			{
				Object o = e.Current;
				if (!(o is LiteralControl))  continue;
					
				LiteralControl lc = (LiteralControl)o;
				String text = lc.Text;
				if (text.IndexOf("<table>",0)<0) continue;
				
				if (toMax)
				{
					lc.Text = text.Replace("<table>","<table width=\"" + HttpUtility.HtmlAttributeEncode(ri.tableMaxWidth) + "\" class=\"" + HttpUtility.HtmlAttributeEncode(ri.tableCss) + "\">");
				}
				else
				{
					lc.Text = text.Replace("<table>","<table width=\"" + HttpUtility.HtmlAttributeEncode(ri.tableMinWidth) + "\" class=\"" + HttpUtility.HtmlAttributeEncode(ri.tableCss) + "\">");
				}
				
			}			
		}
		
	
		#region Código generado por el Diseñador de Web Form
		private void Page_Init(object sender, EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.search.Click += new System.EventHandler(this.OnSearch);
			this.clear.Click += new System.EventHandler(this.OnClear);
			this.result.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgResult_Select);
		}
		#endregion
		
		private void OnSearch(object sender, System.EventArgs e)
		{
			
			HtmlForm hf = getForm();
			if (hf==null) return;
						
			// Sets the form's target to the current frame for this response.
			hf.Target="_self";
			
			ControlCollection cc = hf.Controls;
			if (cc==null) return;
			
			
			// A new label is added on each search. It is not in the markup, so it renders only in
			// this response.
			labStatus = new Label();	
			String referer = getReferer();
			
			RefererItem ri = (RefererItem) Global.pages[referer];
			
			labStatus.ID="labStatus";
			if (ri.statusCss!=null) labStatus.CssClass=ri.statusCss;
			cc.Add(labStatus);
			
			if (term.Text.Length == 0)
			{
				labStatus.Text = "You must set the search string";
			}
			else
			{
				unbindDetail();
				
				// bind fills results and returns the count, or returns -1 with bindError set.
				int size = bind();				
				if (size==-1)
				{
					labStatus.Text = bindError;
				}
				else 
				{
					resize(hf,referer,true);
					result.DataSource = results;
					result.DataBind();				
					labStatus.Text = "Found " + size + " entries";
					if (ri.dgHeaderCss != null) result.HeaderStyle.CssClass = ri.dgHeaderCss;
					if (ri.dgCss !=null) result.ItemStyle.CssClass = ri.dgCss;
					if (ri.dgAltCss!=null) result.AlternatingItemStyle.CssClass=ri.dgAltCss;
				}
			}
						
		}
		
		/// <summary>
		/// Header and footer rows give -1 and are skipped. Keys split into the six ResultItem.Key
		/// fields, with directory title (5) listed before cache size (4).
		/// </summary>
		private void dgResult_Select(object source, DataGridCommandEventArgs e)
		{
			int k = e.Item.ItemIndex;
			if (k!=-1)
			{
				String key = (String) result.DataKeys[k];
				String[] aux = key.Split(new char[1] {'\x1F'} );
				ArrayList da = new ArrayList();
				
				DetailItem di = new DetailItem("Summary",aux[0]);
				da.Add(di);

				di = new DetailItem("URL",aux[1]);
				da.Add(di);
				
				di = new DetailItem("Snippet",aux[2]);
				da.Add(di);
				
				di = new DetailItem("Title",aux[3]);
				da.Add(di);

				di = new DetailItem("Dir title",aux[5]);
				da.Add(di);

				di = new DetailItem("Cache size",aux[4]);
				da.Add(di);			
				
				detail.DataSource=da;
				detail.DataBind();
				
				String referer = getReferer();
				RefererItem ri = (RefererItem) Global.pages[referer];
				// The same classes go on both grids so the detail rows match the result rows.
				if (ri.dgHeaderCss != null) 
				{
					result.HeaderStyle.CssClass = ri.dgHeaderCss;
					detail.HeaderStyle.CssClass = ri.dgHeaderCss;
				}
				if (ri.dgCss !=null)
				{
					result.ItemStyle.CssClass = ri.dgCss;
					detail.ItemStyle.CssClass = ri.dgCss;
				}
				if (ri.dgAltCss!=null)
				{
					result.AlternatingItemStyle.CssClass=ri.dgAltCss;
					detail.AlternatingItemStyle.CssClass=ri.dgAltCss;
				}			
				resize(getForm(),referer,true);
			}
		}
		

		private int bind()  
		{
		
			String referer = getReferer();
			RefererItem ri = (RefererItem) Global.pages[referer];
			
			
			// The "offline" license yields ten generated rows without calling the remote service.
			if (ri.license.Equals("offline"))
			{
				
				results = new ArrayList(10);
				for(int i=0;i<10;i++)
				{
					String aux = Convert.ToString(i);
					ResultItem ritem = new ResultItem("summary"+aux,"http://localhost/home2/home.html","snippet"+aux,"title"+aux,aux,"Directory Title"+aux);
					results.Add(ritem);
				}
				return 10;
				
			}

		
			GoogleSearchService gs = new GoogleSearchService();
			try
			{
				// Asks for the first ten results (start 0, max 10) with filtering and safe search
				// turned on, using the license as the key.
				GoogleSearchResult gsr=gs.doGoogleSearch(ri.license, term.Text, 0, 10, true, "", true, "", "", "");
				int size = gsr.resultElements.Length;
				results = new ArrayList(size);
				foreach(ResultElement re in gsr.resultElements)
				{
					ResultItem ritem = new ResultItem(re.summary, re.URL, re.snippet, re.title, re.cachedSize, re.directoryTitle);
					results.Add(ritem);
				}
				return size;
			}
			catch(Exception e)
			{
				bindError = e.Message;
			}
			return -1;
		}
		
		private void OnClear(object sender, System.EventArgs e)
		{
			unbindDetail();
			
			result.DataSource=null;
			result.DataBind();
		
			String referer = getReferer();
			resize(getForm(),referer,false);
		}
		
		private void unbindDetail()
		{
			detail.DataSource=null;
			detail.DataBind();
		}
		

	}
	
	/// <summary>
	/// Row model for the result grid. URL, Title and Key are its bindable values, and Key packs all
	/// six fields in the order dgResult_Select splits them.
	/// </summary>
	public sealed class ResultItem
	{
		public String summary;
		public String url;
		public String snippet;
		public String title;
		public String cachedSize;
		public String directoryTitle;
		
		/// <summary>
		/// A null argument becomes empty text inside Key, since string concatenation treats null as
		/// empty.
		/// </summary>
		public ResultItem(String summary,String URL,String snippet,String title,String cachedSize,String directoryTitle)
		{
			this.summary = summary;
			this.url  = URL;
			this.snippet = snippet;
			this.title = title;
			this.cachedSize = cachedSize;
			this.directoryTitle = directoryTitle;
		}
		public String URL
		{
			get {  return url; }
		}
		public String Title
		{
			get {  return title; }
		}
		public String Key
		{
			// '\x1F' no puede venir en el XML del servicio; '|' sí, en títulos y snippets
			get {  return summary + '\x1F' + url + '\x1F' + snippet + '\x1F' + title + '\x1F' + cachedSize + '\x1F' + directoryTitle; }			
		}
	}
	
	/// <summary>
	/// A name and value pair, one for each row of the detail grid.
	/// </summary>
	public sealed class DetailItem
	{
		private String name;
		private String val;
		
		public DetailItem(String name,String val)
		{
			this.name=name;
			this.val=val;
		}
		public String Name
		{
			get {  return name; }
		}
		public String Value
		{
			get {  return val; }
		}

	}
}
