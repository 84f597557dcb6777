<%@ WebService Language="C#" Class="GoogleSearchStub" %>
// Stand-in for the search web service that the pages call (doGoogleSearch over SOAP, rpc/encoded,
// urn:GoogleSearch), which can't be reached from here. It searches the text files in documents/ beside it
// (first line the title, second the directory title, third the summary, then the text) for the query's words.
// The service's sign-in is not rebuilt: an empty key is refused, any other key is taken.
using System;
using System.Collections;
using System.IO;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

[SoapType("GoogleSearchResult", "urn:GoogleSearch")]
public class StubSearchResult
{
	public int estimatedTotalResultsCount;
	public StubResultElement[] resultElements;
}

[SoapType("ResultElement", "urn:GoogleSearch")]
public class StubResultElement
{
	public String summary;
	public String URL;
	public String snippet;
	public String title;
	public String cachedSize;
	public String directoryTitle;
}

[WebService(Namespace="urn:GoogleSearch")]
[SoapRpcService]
public class GoogleSearchStub : WebService
{
	[WebMethod]
	[SoapRpcMethod("urn:GoogleSearchAction", RequestNamespace="urn:GoogleSearch", ResponseNamespace="urn:GoogleSearch")]
	[return: SoapElement("return")]
	public StubSearchResult doGoogleSearch(String key, String q, int start, int maxResults, bool filter, String restrict, bool safeSearch, String lr, String ie, String oe)
	{
		if (key == null || key.Length == 0)
			throw new SoapException("Invalid authorization key: the key is empty", SoapException.ClientFaultCode);

		String[] words = q.ToLower().Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
		String[] files = Directory.GetFiles(Server.MapPath("documents"), "*.txt");
		Array.Sort(files);
		ArrayList found = new ArrayList();
		foreach (String file in files)
		{
			String[] lines = File.ReadAllLines(file);
			String all = lines[0] + " " + String.Join(" ", lines, 3, lines.Length - 3);
			String lower = all.ToLower();
			int at = -1;
			foreach (String word in words)
			{
				at = lower.IndexOf(word);
				if (at == -1) break;
			}
			if (words.Length == 0 || at == -1) continue;

			StubResultElement re = new StubResultElement();
			re.title = lines[0];
			re.directoryTitle = lines[1];
			re.summary = lines[2];
			re.URL = "http://" + Context.Request.ServerVariables["HTTP_HOST"] + "/documents/" + Path.GetFileName(file);
			int from = Math.Max(0, at - 40);
			re.snippet = all.Substring(from, Math.Min(all.Length, at + 40) - from).Trim();
			re.cachedSize = (new FileInfo(file).Length + 1023) / 1024 + "k";
			found.Add(re);
		}

		StubSearchResult result = new StubSearchResult();
		result.estimatedTotalResultsCount = found.Count;
		int first = Math.Min(Math.Max(start, 0), found.Count);
		result.resultElements = (StubResultElement[]) found.GetRange(first, Math.Min(maxResults, found.Count - first)).ToArray(typeof(StubResultElement));
		return result;
	}
}
