/*
 * Client proxy for a SOAP RPC search service, built on the framework's SoapHttpClientProtocol. The
 * constructor picks the endpoint. doGoogleSearch sends its ten arguments in order as one RPC call
 * and returns the first return value as a GoogleSearchResult. The remaining classes are
 * SOAP-encoded types that the XML serializer fills from the response by field name.
 */
#pragma warning disable 1591

using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.Web.Services;


    [System.Web.Services.WebServiceBindingAttribute(Name="GoogleSearchBinding", Namespace="urn:GoogleSearch")]
    public class GoogleSearchService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// An AppSettings entry named GoogleSearchService overrides the built-in endpoint, which is
        /// used only when that entry is absent.
        /// </summary>
        public GoogleSearchService() {
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["GoogleSearchService"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://api.google.com/search/beta2";
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:GoogleSearchAction", RequestNamespace="urn:GoogleSearch", ResponseNamespace="urn:GoogleSearch")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public GoogleSearchResult doGoogleSearch(string key, string q, int start, int maxResults, bool filter, string restrict, bool safeSearch, string lr, string ie, string oe) {
            // Invoke serializes the parameters by position under the method name and throws on a
            // SOAP fault or HTTP error, so callers see an exception rather than a null result.
            object[] results = this.Invoke("doGoogleSearch", new object[] {
                        key,
                        q,
                        start,
                        maxResults,
                        filter,
                        restrict,
                        safeSearch,
                        lr,
                        ie,
                        oe});
            return ((GoogleSearchResult)(results[0]));
        }
    }
    
    [System.Xml.Serialization.SoapTypeAttribute("GoogleSearchResult", "urn:GoogleSearch")]
    public class GoogleSearchResult {
        
        public bool documentFiltering;
        
        public string searchComments;
        
        public int estimatedTotalResultsCount;
        
        public bool estimateIsExact;
        
        /// <summary>
        /// Holds one element for each returned hit. The pages copy summary, URL, snippet, title,
        /// cachedSize and directoryTitle from each one.
        /// </summary>
        public ResultElement[] resultElements;
        
        public string searchQuery;
        
        public int startIndex;
        
        public int endIndex;
        
        public string searchTips;
        
        public DirectoryCategory[] directoryCategories;
        
        public double searchTime;
    }
    
    [System.Xml.Serialization.SoapTypeAttribute("ResultElement", "urn:GoogleSearch")]
    public class ResultElement {
        
        public string summary;
        
        public string URL;
        
        public string snippet;
        
        public string title;
        
        public string cachedSize;
        
        public bool relatedInformationPresent;
        
        public string hostName;
        
        public DirectoryCategory directoryCategory;
        
        public string directoryTitle;
    }
    
    [System.Xml.Serialization.SoapTypeAttribute("DirectoryCategory", "urn:GoogleSearch")]
    public class DirectoryCategory {
        
        public string fullViewableName;
        
        public string specialEncoding;
    }
