/*
 * Serves a search page whose look is set per referring site. On first load it resolves a referer
 * key, has Global load that site's settings, and applies the site's CSS classes and minimum table
 * width. Submitting a term runs bind, which fills the results list from the search service or,
 * under an "offline" license, from ten fixed sample rows, then shows the grid and a status label.
 * Selecting a row splits its data key into fields for the detail grid, and clearing empties both
 * grids. Each handler looks up the same RefererItem in Global.pages by the key getReferer returns,
 * so Global.initialize must have run for that key first.
 */
namespace GoogleControl{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Collections;

	public partial class GoogleForm2 : System.Web.UI.Page{
		protected Label title;
		protected TextBox term;
		protected Button search;
		protected Button clear;
		protected DataGrid result;
		protected DataGrid detail;
		protected System.Web.UI.WebControls.Label copyright;
		private Label labStatus;
		private ArrayList results;
		private String bindError;

		/// <summary>
		/// Styling is set only on the first request; CssClass values set on web controls are kept
		/// in view state across postbacks.
		/// </summary>
		private void	Page_Load(Object sender, EventArgs e){
			if	(!IsPostBack){
				String	filename = Request.ServerVariables["PATH_TRANSLATED"];
				String	referer = getReferer();
				// This must come before the lookup below, which reads Global.pages[referer]
				// directly.
				Global.initialize(referer, filename, true);
				RefererItem item = (RefererItem) Global.pages[referer];
				if (item.titleCss != null)
					title.CssClass = item.titleCss;
				if (item.copyrightCss != null)
					copyright.CssClass = item.copyrightCss;
				resize(getForm(), referer, false);
			}
		}
		/// <summary>
		/// Resolves the key in three steps. A value cached in Session wins. Otherwise the "from"
		/// query value is cut after its last '/' and cached. Otherwise host plus request URL is cut
		/// the same way but not cached. For example "a/b/page.aspx" becomes "a/b/", and a value
		/// with no '/' yields null.
		/// </summary>
		private String getReferer(){
			String	referer = (String) Session["referer"];
			if(referer != null)
				return referer;

			referer = Request.QueryString["from"];
			if(referer == null){
				referer = Request.ServerVariables["HTTP_HOST"] + Request.ServerVariables["URL"];
				int index = referer.LastIndexOf('/');
				if(index == -1)
					return null;
				referer = referer.Substring(0,index + 1);
			}else{
				int index = referer.LastIndexOf('/');
				if(index == -1)
					return null;
				referer = referer.Substring(0,index + 1);
				Session.Add("referer",referer);
			}
			return referer;
		}
		/// <summary>
		/// Scans only the page's top-level controls for the HtmlForm whose ID is "Form1", and
		/// returns null if none matches.
		/// </summary>
		private HtmlForm getForm(){
			IEnumerator	en = Controls.GetEnumerator();
			while(en.MoveNext()){
				Object ob = en.Current;
				if (!(ob is HtmlForm))
					continue;
				HtmlForm hf = (HtmlForm) ob;
				if (hf.ID.Equals("Form1"))
					return hf;
			}
			return null;
		}
		/// <summary>
		/// Adds width and class attributes to the literal markup of the table with id Table1 inside
		/// the form. It uses the max width when toMax is true and the min width otherwise, and
		/// changes nothing unless all three table settings exist. Values are attribute-encoded
		/// because they are spliced into raw HTML.
		/// </summary>
		private void	resize(HtmlForm hf,String referer, bool toMax){
			RefererItem item = (RefererItem)Global.pages[referer];

			if (item.tableMinWidth == null || item.tableMaxWidth == null || item.tableCss == null)
				return;

			foreach(Object ob in hf.Controls){
				if(!(ob is LiteralControl))
					continue;
				LiteralControl lc = (LiteralControl) ob;
				String	ss = lc.Text;
				// Only the exact tag with no other attributes matches, so text already rewritten
				// in this literal is left as it is.
				if (ss.IndexOf("<table id=\"Table1\">" ,0) >= 0)
				if (toMax == true)
					lc.Text = ss.Replace("<table id=\"Table1\">" ,"<table id=\"Table1\" width=\"" + HttpUtility.HtmlAttributeEncode(item.tableMaxWidth) + "\" class=\"" + HttpUtility.HtmlAttributeEncode(item.tableCss) + "\">");
				else
					lc.Text = ss.Replace("<table id=\"Table1\">" ,"<table id=\"Table1\" width=\"" + HttpUtility.HtmlAttributeEncode(item.tableMinWidth) + "\" class=\"" + HttpUtility.HtmlAttributeEncode(item.tableCss) + "\">");
			}
		}
		private void	Page_Init(object sender, EventArgs e){
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
		}
		/// <summary>
		/// Runs from Page_Init so the handlers are attached before postback events are raised.
		/// </summary>
		private void	InitializeComponent(){
			search.Click += new EventHandler(OnSearch);
			clear.Click += new EventHandler(OnClear);
			result.ItemCommand += new DataGridCommandEventHandler(dgResult_Select);
		}
		private void OnSearch(Object sender, System.EventArgs e){
			HtmlForm	hf;
			ControlCollection cc;

			hf = getForm();
			if (hf == null)
				return;
			cc = hf.Controls;
			if (cc == null)
				return;
			// The status label is built and added here rather than declared, so it appears only in
			// responses to a search.
			labStatus = new Label();
			String	referer = getReferer();
			RefererItem item = (RefererItem)Global.pages[referer];

			labStatus.ID = "labStatus";
			if (item.statusCss != null)
				labStatus.CssClass = item.statusCss;
			cc.Add(labStatus);
			// An empty term stops before any search and leaves the grids as they were.
			if (term.Text.Length == 0){
				labStatus.Text = "You must set the search string";
				return;
			}
			unbindDetail();
			int	nb = bind();
			// A result of -1 means bind caught an exception, and its message is in bindError.
			if (nb == -1){
				labStatus.Text = bindError;
				return;
			}
			resize(hf, referer, true);
			result.DataSource = results;
			result.DataBind();
			labStatus.Text = "Found " + nb + " entries";

			if (item.dgHeaderCss != null)
				result.HeaderStyle.CssClass = item.dgHeaderCss;
			if (item.dgCss != null)
				result.ItemStyle.CssClass = item.dgCss;
			if (item.dgAltCss != null)
				result.AlternatingItemStyle.CssClass = item.dgAltCss;
		}
		/// <summary>
		/// ItemIndex is -1 for header and footer rows, which are ignored.
		/// </summary>
		private void	dgResult_Select(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e){
			int	index = e.Item.ItemIndex;
			if (index == -1)
				return;
			String	qs = (String)result.DataKeys[index];
			// The data key holds the result's fields joined by the '\x1F' character; index 4 is
			// the cache size and 5 the directory title, so the detail rows read 5 before 4.
			String []es = qs.Split('\x1F');
			ArrayList al = new ArrayList();
			DetailItem	di = new DetailItem("Summary",es[0]);
			al.Add(di);
			di = new DetailItem("URL",es[1]);
			al.Add(di);
			di = new DetailItem("Snippet",es[2]);
			al.Add(di);
			di = new DetailItem("Title",es[3]);
			al.Add(di);
			di = new DetailItem("Dir title" ,es[5]);
			al.Add(di);
			di = new DetailItem("Cache size",es[4]);
			al.Add(di);
			detail.DataSource = al;
			detail.DataBind();

			String	referer = getReferer();
			RefererItem item = (RefererItem)Global.pages[referer];
			// Styles are reapplied to both grids on each selection.
			if (item.dgHeaderCss != null){
				result.HeaderStyle.CssClass = item.dgHeaderCss;
				detail.HeaderStyle.CssClass = item.dgHeaderCss;
			}
			if (item.dgCss != null){
				result.ItemStyle.CssClass = item.dgCss;
				detail.ItemStyle.CssClass = item.dgCss;
			}
			if (item.dgAltCss != null){
				result.AlternatingItemStyle.CssClass = item.dgAltCss;
				detail.AlternatingItemStyle.CssClass = item.dgAltCss;
			}
			resize(getForm(), referer,true);
		}
		/// <summary>
		/// Fills results and returns its count, or -1 after an error. An "offline" license skips
		/// the service and yields ten rows numbered 0 to 9 that all point at a local page.
		/// </summary>
		private int	bind(){
			String	referer = getReferer();
			RefererItem item = (RefererItem)Global.pages[referer];
			if (item.license.Equals("offline")){
				results = new ArrayList(10);
				for (int i = 0 ; i < 10 ; i++){
					String ss = Convert.ToString(i);
					ResultItem	ri = new ResultItem("summary"+ss,
						"http://localhost/home2/home.html",
						"snippet"+ss,
						"title"+ss,
						ss ,"Directory Title"+ss);
					results.Add(ri);
				}
				return 10;
			}
		        GoogleSearchService service = new GoogleSearchService();
			GoogleSearchResult	searchResult;
			int	nb;
			try{
				// Requests up to ten results starting at offset 0 for the typed term, using the
				// site's license key.
				searchResult = service.doGoogleSearch(
			  		item.license,term.Text,0,10,true,"",true
					,"","",""
			  		);

				ResultElement[]	arr = searchResult.resultElements;

				nb = arr.Length;

				results = new ArrayList(nb);
				foreach (ResultElement elt in arr){
					ResultItem	ri = new ResultItem(elt.summary,
								elt.URL,
								elt.snippet,
								elt.title,
								elt.cachedSize,
								elt.directoryTitle);
					results.Add(ri);
				}
			}catch(Exception e){
				bindError = e.Message;
				return -1;
				}

			return nb;
		}
		/// <summary>
		/// Empties both grids and shrinks the table back to the minimum width.
		/// </summary>
		private void OnClear(Object sender, System.EventArgs e)
		{
			unbindDetail();
			result.DataSource = null;
			result.DataBind();
			String	referer = getReferer();
			resize(getForm(),referer,false);
		}
		private void	unbindDetail(){
			detail.DataSource = null;
			detail.DataBind();
		}
	}
}
