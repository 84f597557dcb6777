/*
 * Caches display settings for each site directory in a process-wide table, loading each entry once
 * from an XML settings file. initialize holds a lock on the Global type for the whole
 * check-and-load, so two first requests for the same key cannot both add it; the pages then read
 * the cached RefererItem by the same key. With checkRemote, the file is first fetched over HTTP
 * from the referer's path, with a file beside the requested page as the fallback. A missing local
 * file caches an item marked "offline".
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Threading;

namespace GoogleControl
{
	/// <summary>
	/// Descripción breve de Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Keys are host-and-path strings ending at their last '/'. Entries are added only by
		/// initialize and none are removed, so settings last as long as the application does.
		/// </summary>
		public static Hashtable pages = new Hashtable();
        
		
		public Global()
		{
		}

		protected void Application_Start(Object sender, EventArgs e)
		{
		}

		protected void Session_Start(Object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Only the directory part of path is used. If reading fails after the root element, the
		/// exception propagates and nothing is cached, so the next call tries again.
		/// </summary>
		public static void initialize(String referer,String path,bool checkRemote)
		{
			XmlTextReader reader = null;
			Monitor.Enter(typeof(Global));
			try
			{
				// Returning inside try still runs finally, which releases the lock.
				if (pages.Contains(referer)) return;
				RefererItem item = new RefererItem();
		
				if (checkRemote)
				{
					String url = "http://"+referer+"GoogleControl.xml";

					reader= new XmlTextReader(url);
					reader.WhitespaceHandling=WhitespaceHandling.None;
					reader.DtdProcessing=DtdProcessing.Ignore;
				
					try
					{
						// Any failure to open or parse the remote file is absorbed here, and a
						// null reader makes the local file be used instead.
						reader.ReadStartElement("google-control");
					}
					catch(Exception e)
					{
						reader.Close();
						reader = null;
					}
				}
				
				if (reader==null)
				{
					// With no backslash the index is -1, so Substring(0,0) gives an empty
					// directory and the file name resolves against the current directory.
					int i = path.LastIndexOf("\\");
					path = path.Substring(0,i+1);
					
					String xmlFile = path + "GoogleControl.xml";
					if (!File.Exists(xmlFile)) 
					{ 
						item.license = "offline";
						pages.Add(referer,item); 
						return; 
					}	

					reader = new XmlTextReader(xmlFile);
					
					reader.WhitespaceHandling=WhitespaceHandling.None;
					reader.DtdProcessing=DtdProcessing.Ignore;
					reader.ReadStartElement("google-control");
				}
				
				// Every element is required and must come in this order, because ReadElementString
				// throws if the next element has another name.
				item.license = reader.ReadElementString("license");
				item.css = reader.ReadElementString("css");
				item.titleCss = reader.ReadElementString("title-css");
				item.tableMinWidth = reader.ReadElementString("table-min-width");
				item.tableMaxWidth = reader.ReadElementString("table-max-width");
				item.tableCss = reader.ReadElementString("table-css");
				item.dgHeaderCss = reader.ReadElementString("datagrid-header-css");
				item.dgCss = reader.ReadElementString("datagrid-css");
				item.dgAltCss = reader.ReadElementString("datagrid-alt-css");
				item.statusCss = reader.ReadElementString("status-css");
				item.copyrightCss = reader.ReadElementString("copyright-css");
				reader.ReadEndElement();
				reader.Close();
				pages.Add(referer,item);
			}
			finally 
			{
				if (reader!=null) reader.Close();
				Monitor.Exit(typeof(Global));
			}
		}
		
		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}

		protected void Session_End(Object sender, EventArgs e)
		{
		}

		protected void Application_End(Object sender, EventArgs e)
		{
		}
			
	}
	
	/// <summary>
	/// Fields that are not set stay null, and the pages then keep the control's own style.
	/// </summary>
	public sealed class RefererItem
	{
		public String css=null;
		public String titleCss =null;
		public String statusCss=null;
		public String copyrightCss=null;
		public String tableMinWidth=null;
		public String tableMaxWidth=null;
		public String dgHeaderCss = null;
		public String dgCss = null;
		public String dgAltCss = null;
		public String tableCss = null;
		public String license = null;
	}

}
