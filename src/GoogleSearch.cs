#pragma warning disable 1591

using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.Web.Services;


    [System.Xml.Serialization.SoapTypeAttribute("GoogleSearchResult", "urn:GoogleSearch")]
    public class GoogleSearchResult {
        
        public bool documentFiltering;
        
        public string searchComments;
        
        public int estimatedTotalResultsCount;
        
        public bool estimateIsExact;
        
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
