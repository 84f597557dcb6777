/*
 * Drives the running pages over HTTP with one cookie-keeping client per test, so every step
 * continues the same server session. Get fetches a page, and Post takes the hidden fields and form
 * action out of the answer and posts them back with new fields, as a browser submitting the form
 * would. Search and Select chain these for the two usual actions: a search, and a click on a row
 * of the result grid. Status and AssertDetail read the answer. Tests that need a site's settings
 * name its page in the from query value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace GoogleControl.Tests
{
	/// <summary>
	/// What the pages do, asked over HTTP as a browser would, against the program that `./run test` starts
	/// (the control on 8080, the search web service's stand-in on 8081, the embedding site's stand-in on 8082).
	/// All in one class, so that they run one after the other: one of them puts a GoogleControl.xml beside the pages.
	/// </summary>
	public class ControlTests
	{
		/// <summary>
		/// Ends with a slash so that page names can be appended directly.
		/// </summary>
		const String Control = "http://127.0.0.1:8080/";
		/// <summary>
		/// Has no scheme because it is passed as the from query value as it stands.
		/// </summary>
		const String Site = "127.0.0.1:8082/index.html";

		// a browser of its own, and so a session of its own, for each test
		private readonly HttpClient browser = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(60) };

		private String Get(String url)
		{
			// Blocks on the task, and GetStringAsync throws on a non-success status, so a failing
			// page fails the test.
			return browser.GetStringAsync(url).Result;
		}

		// posts the page's form back to its action with its hidden fields and the given ones
		private String Post(String url, String page, params String[] fields)
		{
			Dictionary<String, String> form = new Dictionary<String, String>();
			// Only matches inputs whose attributes come in exactly this order: type, name, id,
			// value. Values are HTML-decoded because the page encodes them, so "&amp;" is posted
			// as "&".
			foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
				form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
			// Fields are name and value pairs, so their count must be even, and a later pair
			// overwrites a hidden field of the same name.
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			// The action is resolved against url, so a relative action stays on the page's host
			// while an absolute one, like ControlClient's GoogleForm.aspx, sends the post there.
			String action = WebUtility.HtmlDecode(Regex.Match(page, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
			HttpResponseMessage answer = browser.PostAsync(new Uri(new Uri(url), action), new FormUrlEncodedContent(form)).Result;
			// Throws on a non-2xx answer, so a server error fails the test here.
			return answer.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
		}

		private String Search(String url, String term)
		{
			// Fetches a fresh page first, and posting "search" names the clicked button so the
			// server runs the search.
			return Post(url, Get(url), "term", term, "search", "Search");
		}

		// the row's select link in the result grid (0 is the first row)
		private String Select(String url, String page, int row)
		{
			// The grid's links call __doPostBack with HTML-encoded quotes, and the captured target
			// is posted back as __EVENTTARGET. A row past the last match throws.
			String target = Regex.Matches(page, "__doPostBack\\(&#39;(result\\$[^&]*)&#39;")[row].Groups[1].Value;
			return Post(url, page, "term", "", "__EVENTTARGET", target);
		}

		private static String Status(String page)
		{
			// Gives an empty string when the page has no status label.
			return Regex.Match(page, "<span id=\"labStatus\"[^>]*>([^<]*)</span>").Groups[1].Value;
		}

		// the detail grid's rows: summary, URL, snippet, title, dir title, cache size
		private static void AssertDetail(String page, params String[] values)
		{
			// values must follow this order and hold at least six entries.
			String[] names = { "Summary", "URL", "Snippet", "Title", "Dir title", "Cache size" };
			for (int i = 0; i < names.Length; i++)
				Assert.Contains("<td>" + names[i] + "</td><td>" + values[i] + "</td>", page);
		}

		[Fact]
		public void SearchWithNoConfigListsTheTenSampleRows()
		{
			// With no config the search gives the sample rows title0 to title9, whatever the term
			// is.
			String page = Search(Control + "GoogleInclude.aspx", "x");
			Assert.Equal("Found 10 entries", Status(page));
			for (int i = 0; i < 10; i++)
				Assert.Contains(">title" + i + "</a>", page);
		}

		[Fact]
		public void EmptyTermAsksForTheSearchString()
		{
			String page = Search(Control + "GoogleInclude.aspx", "");
			Assert.Equal("You must set the search string", Status(page));
			Assert.DoesNotContain("id=\"result\"", page);
		}

		[Fact]
		public void SelectingTheThirdRowShowsItsDetails()
		{
			String url = Control + "GoogleInclude.aspx";
			// Row index 2 is the third row, so every expected value ends in 2.
			AssertDetail(Select(url, Search(url, "x"), 2), "summary2", "http://localhost/home2/home.html", "snippet2", "title2", "Directory Title2", "2");
		}

		[Fact]
		public void ClearEmptiesBothGrids()
		{
			String url = Control + "GoogleInclude.aspx";
			// Selects first so that both grids are shown before Clear is posted.
			String page = Post(url, Select(url, Search(url, "x"), 0), "term", "x", "clear", "Clear");
			Assert.DoesNotContain("id=\"result\"", page);
			Assert.DoesNotContain("id=\"detail\"", page);
		}

		[Fact]
		public void GoogleIncludeSearchesTheServiceWithTheConfigBesideThePages()
		{
			// Walks up from the test build output to the pages' folder.
			String config = Path.Combine(AppContext.BaseDirectory, "../../../../src/GoogleControl/GoogleControl.xml");
			File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/site/GoogleControl.xml"), config);
			try
			{
				// another host name, so another referer than the tests that need no config there
				String url = "http://localhost:8080/GoogleInclude.aspx";
				// The table is 300 wide before a search and 700 wide once results are shown.
				Assert.Contains("<table width=\"300\" class=\"site-table\">", Get(url));
				String page = Search(url, "moon");
				Assert.Equal("Found 2 entries", Status(page));
				Assert.Contains(">Apollo program</a>", page);
				Assert.Contains("<table width=\"700\" class=\"site-table\">", page);
			}
			finally
			{
				// Deleted in finally so the later tests find no config there, even when an assert
				// fails.
				File.Delete(config);
			}
		}

		[Fact]
		public void WebForm1SearchesTheServiceWithTheSiteConfig()
		{
			String url = Control + "WebForm1.aspx?from=" + Site;
			String page = Get(url);
			Assert.Contains("<span id=\"title\" class=\"site-title\">", page);
			Assert.Contains("<span id=\"copyright\" class=\"site-copyright\">", page);
			Assert.Contains("<table width=\"300\" class=\"site-table\">", page);

			page = Post(url, page, "term", "moon", "search", "Search");
			Assert.Equal("Found 2 entries", Status(page));
			// Result rows take the item and alt classes in turn.
			Assert.Matches("<tr class=\"site-item\">\\s*<td><a [^>]*>Apollo program</a></td><td>http://127.0.0.1:8081/documents/apollo.txt</td>", page);
			Assert.Matches("<tr class=\"site-alt\">\\s*<td><a [^>]*>Refracting telescopes \\| Optics</a>", page);
			// Only the moon entries match, so the bread document must not be listed.
			Assert.DoesNotContain("Sourdough", page);
			Assert.Contains("<tr class=\"site-header\">", page);
			Assert.Contains("<span id=\"labStatus\" class=\"site-status\">", page);
			Assert.Contains("<table width=\"700\" class=\"site-table\">", page);
			Assert.Matches("<form [^>]*target=\"_self\"", page);
		}

		[Fact]
		public void GoogleFormSearchesTheServiceAndWidensTable1()
		{
			String url = Control + "GoogleForm.aspx?from=" + Site;
			Assert.Contains("<table id=\"Table1\" width=\"300\" class=\"site-table\">", Get(url));
			String page = Search(url, "sourdough bread");
			Assert.Equal("Found 1 entries", Status(page));
			Assert.Matches("<tr class=\"site-item\">\\s*<td><a [^>]*>Sourdough bread</a>", page);
			Assert.Contains("<table id=\"Table1\" width=\"700\" class=\"site-table\">", page);
		}

		[Fact]
		public void SelectAndClearWithTheSiteConfig()
		{
			String url = Control + "WebForm1.aspx?from=" + Site;
			String page = Select(url, Search(url, "moon"), 1);
			// The snippet text is checked exactly as the service returns it.
			AssertDetail(page, "How a lens telescope gathers light.", "http://127.0.0.1:8081/documents/telescope.txt",
				"od first instruments for looking at the Moon and the bright planets.", "Refracting telescopes | Optics", "Top/Science/Astronomy/Instruments", "1k");
			Assert.Matches("id=\"detail\"[^>]*>\\s*<tr class=\"site-header\">", page);
			Assert.Contains("<table width=\"700\" class=\"site-table\">", page);

			// Clear is posted with the term still set, and it must still empty both grids.
			page = Post(url, page, "term", "moon", "clear", "Clear");
			Assert.DoesNotContain("id=\"result\"", page);
			Assert.DoesNotContain("id=\"detail\"", page);
			// Once cleared, the table goes back to the width it has before a search.
			Assert.Contains("<table width=\"300\" class=\"site-table\">", page);
		}

		[Fact]
		public void EmptyLicenceShowsTheServiceFault()
		{
			// The nokey site page sends an empty key, and the service's fault message is shown as
			// the status.
			String page = Search(Control + "WebForm1.aspx?from=127.0.0.1:8082/nokey/index.html", "moon");
			Assert.Equal("Invalid authorization key: the key is empty", Status(page));
			Assert.DoesNotContain("id=\"result\"", page);
		}

		[Fact]
		public void ControlClientShowsTheControlOnEveryView()
		{
			String url = Control + "ControlClient.aspx";
			String page = null;
			// Repeated views check that the control appears each time and not only on the first
			// request.
			for (int i = 0; i < 3; i++)
			{
				page = Get(url);
				Assert.Contains("<title>ControlClient</title>", page);
				// The absolute action sends the post to GoogleForm.aspx, naming ControlClient.aspx
				// as the from page.
				Assert.Contains("<form method=\"post\" action=\"http://127.0.0.1:8080/GoogleForm.aspx?from=127.0.0.1:8080/ControlClient.aspx\"", page);
				Assert.Contains("<table id=\"Table1\">", page);
			}
			// Posted through that form, the search gives the ten sample rows.
			Assert.Equal("Found 10 entries", Status(Post(url, page, "term", "x", "search", "Search")));
		}

		[Fact]
		public async Task ControlCssAnswersTheSiteStylesheetAfterAVisit()
		{
			String url = Control + "ControlCss.aspx";
			// Before any site page has been visited in this session, the stylesheet answer is
			// empty.
			Assert.Equal("", Get(url));
			// Visiting the site's page in this same session is what lets ControlCss answer the
			// site's stylesheet.
			Get(Control + "WebForm1.aspx?from=" + Site);
			for (int i = 0; i < 3; i++)
			{
				// Asked three times to check that the stylesheet still answers on every request.
				HttpResponseMessage answer = await browser.GetAsync(url);
				Assert.Equal("text/css", answer.Content.Headers.ContentType.MediaType);
				Assert.Contains(".site-title {", await answer.Content.ReadAsStringAsync());
			}
		}

		[Fact]
		public void ControlCssIsEmptyForASiteWithNoConfig()
		{
			// The noconfig site page leaves nothing to serve, so the stylesheet answer stays
			// empty.
			Get(Control + "WebForm1.aspx?from=127.0.0.1:8082/noconfig/index.html");
			Assert.Equal("", Get(Control + "ControlCss.aspx"));
		}
	}
}
