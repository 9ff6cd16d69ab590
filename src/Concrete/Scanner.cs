/*
 * Holds a queue of search items and, one item per DoNextScan call, queries each autocomplete
 * suggestion service that the item selects. Every returned suggestion becomes a SearchResult
 * tagged with the item's base term and is passed to MainWindow.AddMasterResult. Each service
 * method builds a request URL and fetches the body synchronously through GetHTMLFromURL. It then
 * parses the body in the shape that service returns: XML split on tags, a JSON array, or a text
 * list cut out of the body. Queue position, Active, Enabled and ScanText are shared state that
 * bound views observe through PropertyChanged, and RefreshUIFields raises it for all of them
 * together. Callers add items with AddQueueItem and then call DoNextScan repeatedly; the call
 * after the last item resets the scanner to idle.
 */
using KeywordResearchNinja.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ComponentModel;
using System.Windows;
using System.Web.Script.Serialization;

namespace KeywordResearchNinja.Concrete
{
    public class Scanner : INotifyPropertyChanged
    {
        /// <summary>
        /// Items are processed in insertion order and stay in the list after they are scanned; only
        /// Reset removes them.
        /// </summary>
        private List<BaseSearchItem> SearchQueue { get; set; }
        
        /// <summary>
        /// Each base URL ends with the query parameter name, so the escaped query text is appended
        /// directly to it.
        /// </summary>
        private const string GoogleBaseURL = "http://suggestqueries.google.com/complete/search?client=toolbar&q=";
        private const string YouTubeBaseURL = "http://suggestqueries.google.com/complete/search?ds=yt&client=toolbar&q=";
        private const string BingBaseURL = "http://api.bing.com/osjson.aspx?query=";
        private const string YahooBaseURL = "http://ff.search.yahoo.com/gossip?output=fxjson&command=";
        private const string AmazonBaseURL = "http://completion.amazon.com/search/complete?search-alias=aps&client=amazon-search-ui&mkt=1&q=";
        private const string EbayBaseURL = "http://autosug.ebay.com/autosug?_jgr=1&sId=0&_ch=0&callback=nil&kwd=";

        /// <summary>
        /// One-based position of the item last taken by DoNextScan; 0 means no item has been
        /// scanned since the last Reset.
        /// </summary>
        public int _CurrentItemIndex = 0;
        /// <summary>
        /// False means paused: ScanText then reads "Paused", and the resume button shows in place
        /// of the pause button.
        /// </summary>
        private bool _Enabled = false;
        /// <summary>
        /// True while queued work is being processed; it switches the view between the scan panel
        /// and the idle panel.
        /// </summary>
        private bool _Active = false;

        private string _ScanText = "Idle";

        public Scanner()
        {
            // Enabled is set before the queue exists, which works because its setter only raises
            // events. Reset must come after the queue is assigned, since Reset clears the list.
            Enabled = true;
            SearchQueue = new List<BaseSearchItem>();
            Reset();
        }

        /// <summary>
        /// Returns to idle by emptying the queue, rewinding the position to 0 and restoring the
        /// idle text, so any items not yet scanned are dropped. DoNextScan calls this after the
        /// last item.
        /// </summary>
        public void Reset()
        {
            SearchQueue.Clear();
            Active = false;
            CurrentItemIndex = 0;
            ScanText = "Idle";
        }

        /// <summary>
        /// The setter raises no notification of its own; the new value reaches views through the
        /// next RefreshUIFields call, which the Active and ScanText setters trigger during
        /// DoNextScan.
        /// </summary>
        public int CurrentItemIndex
        {
            get { return _CurrentItemIndex; }
            set { _CurrentItemIndex = value; }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                RefreshUIFields();
            }
        }

        public bool Active
        {
            get { return _Active; }
            set
            {
                _Active = value;
                RefreshUIFields();
            }
        }

        /// <summary>
        /// Setting Active first already refreshes the view, but the second refresh is needed so
        /// that Count includes the item just added.
        /// </summary>
        public void AddQueueItem(BaseSearchItem Item)
        {
            Active = true;
            SearchQueue.Add(Item);
            RefreshUIFields();
        }

        /// <summary>
        /// Raises change events for every bound property at once, including Count and the computed
        /// visibilities, which have no setters and so would otherwise never notify.
        /// </summary>
        private void RefreshUIFields()
        {
            OnPropertyChanged("Count");
            OnPropertyChanged("Active");
            OnPropertyChanged("ScanPanelVisibility");
            OnPropertyChanged("IdlePanelVisibility");
            OnPropertyChanged("ScanText");
            OnPropertyChanged("CurrentItemIndex");
            OnPropertyChanged("PauseButtonVisibility");
            OnPropertyChanged("ResumeButtonVisibility");
        }

        /// <summary>
        /// Advances one item per call. With three queued items, calls one to three raise the
        /// position to 1, 2 and 3 and scan items 0, 1 and 2. The fourth call raises it to 4, which
        /// exceeds the count, so Reset clears the queue. An empty queue only marks the scanner
        /// inactive.
        /// </summary>
        public void DoNextScan()
        {

            if (SearchQueue.Count == 0)
            {
                Active = false;
            }
            else
            {
                CurrentItemIndex++;
                if (CurrentItemIndex > SearchQueue.Count)
                {
                    Reset();
                }
                else
                {
                    Active = true;
                    // The position is one-based, so the item is read at position minus one.
                    var Item = SearchQueue[CurrentItemIndex - 1];


                    // Services run one after another on the calling thread, and each fetch blocks
                    // until its response arrives. ScanText ends up naming the last service queried
                    // for this item. A failing request throws out of DoNextScan, so the services
                    // after it are not queried for this item.
                    if (Item.SearchGoogle)
                    {
                        this.ScanText = "Google : " + Item.SearchTerm + "(" + Item.Variation + ")";
                        GoogleSuggest(Item);
                    }

                    if (Item.SearchBing)
                    {
                        this.ScanText = "Bing : " + Item.SearchTerm + "(" + Item.Variation + ")";
                        BingSuggest(Item);
                    }

                    if (Item.SearchYahoo)
                    {
                        this.ScanText = "Yahoo : " + Item.SearchTerm + "(" + Item.Variation + ")";
                        YahooSuggest(Item);
                    }

                    if (Item.SearchYouTube)
                    {
                        this.ScanText = "YouTube : " + Item.SearchTerm + "(" + Item.Variation + ")";
                        YouTubeSuggest(Item);
                    }

                    if (Item.SearchAmazon)
                    {
                        this.ScanText = "Amazon : " + Item.SearchTerm + "(" + Item.Variation + ")";
                        AmazonSuggest(Item);
                    }

                    if (Item.SearchEbay)
                    {
                        this.ScanText = "Ebay : " + Item.SearchTerm + "(" + Item.Variation + ")";
                        EbaySuggest(Item);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a GET with a browser user-agent string and returns the whole response body as
        /// text. StreamReader decodes it as UTF-8 unless a byte order mark indicates another
        /// encoding. Network and HTTP errors from GetResponse propagate to the caller.
        /// </summary>
        private string GetHTMLFromURL(string URL)
        {
            WebRequest request = WebRequest.Create(URL);
            ((HttpWebRequest)request).UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0; rv:11.0) like Gecko";
            WebResponse response = request.GetResponse();
            System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream());
            string responsestring = reader.ReadToEnd();
            response.Close();
            return responsestring;
        }

        /// <summary>
        /// When the term contains an asterisk, the variation is substituted for it and cp is set to
        /// the index just past the first inserted variation. For example, term "best * shoes" with
        /// variation "red" gives the query "best red shoes" and cp 8 (asterisk at 5 plus length 3).
        /// Otherwise the variation is appended after a space and the result is trimmed, so an empty
        /// variation sends the bare term.
        /// </summary>
        private void GoogleSuggest(BaseSearchItem SearchItem)
        {
            var SearchString = SearchItem.SearchTerm;
            int CPParameter = -1;
            if (SearchString.Contains("*"))
            {
                CPParameter = SearchString.IndexOf("*") + SearchItem.Variation.Length;
                // Replace substitutes every asterisk, but cp is computed from the first one only.
                SearchString = SearchString.Replace("*", SearchItem.Variation);
            }
            else
            {
                SearchString = (SearchItem.SearchTerm + " " + SearchItem.Variation).Trim();
            }

            var URL = (GoogleBaseURL + Uri.EscapeDataString(SearchString));

            if (CPParameter >= 0)
            {
                URL += "&cp=" + CPParameter;
            }             
            
            var ResultXML = GetHTMLFromURL(URL);
            var ResultsArray = ResultXML.Split(new string[] { "<CompleteSuggestion>" }, StringSplitOptions.RemoveEmptyEntries);
            // The text before the first suggestion tag becomes element 0, so the loop starts at 1.
            // Each later chunk holds one suggestion, and its data attribute value is cut out by
            // StringFromTo.
            for (int i = 1; i < ResultsArray.Length; i++)
            {
                var ResultString = StringFromTo(ResultsArray[i], "suggestion data=\"", "\"");
                var Result = new SearchResult(ResultString);
                // The base term recorded is the unsubstituted SearchTerm, asterisk included, not
                // the query that was actually sent.
                Result.AddGoogleBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(Result);
            }
        }

        private void YouTubeSuggest(BaseSearchItem SearchItem)
        {
            // Parsed the same way as GoogleSuggest, but the variation is always appended after a
            // space, with no asterisk substitution and no trimming.
            var ResultXML = GetHTMLFromURL(YouTubeBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation));
            var ResultsArray = ResultXML.Split(new string[] { "<CompleteSuggestion>" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 1; i < ResultsArray.Length; i++)
            {
                var ResultString = StringFromTo(ResultsArray[i], "suggestion data=\"", "\"");
                var Result = new SearchResult(ResultString);
                Result.AddYouTubeBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(Result);
            }
        }

        private void BingSuggest(BaseSearchItem SearchItem)
        {
            var ResultJSON = GetHTMLFromURL(BingBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation));
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The body must be a JSON array whose element 1 is an array of suggestion strings. Any
            // other shape makes the casts throw InvalidCastException or an index exception.
            object ResultObject = serializer.DeserializeObject(ResultJSON);
            object[] ResultsArray = ((object[])((object[])ResultObject)[1]);
            for (int i = 0; i < ResultsArray.Length; i++)
            {
                var ResultString = (string)(ResultsArray[i]);
                var Result = new SearchResult(ResultString);
                Result.AddBingBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(Result);
            }
        }

        /// <summary>
        /// Uses the same JSON shape and parsing as BingSuggest; only the endpoint and the source
        /// the results are tagged with differ.
        /// </summary>
        private void YahooSuggest(BaseSearchItem SearchItem)
        {
            var ResultJSON = GetHTMLFromURL(YahooBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation));
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            object ResultObject = serializer.DeserializeObject(ResultJSON);
            object[] ResultsArray = ((object[])((object[])ResultObject)[1]);
            for (int i = 0; i < ResultsArray.Length; i++)
            {
                var ResultString = (string)(ResultsArray[i]);
                var Result = new SearchResult(ResultString);
                Result.AddYahooBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(Result);
            }
        }

        /// <summary>
        /// Same array-at-index-1 parsing as BingSuggest, with results tagged as Amazon base terms.
        /// </summary>
        private void AmazonSuggest(BaseSearchItem SearchItem)
        {
            var ResultJSON = GetHTMLFromURL(AmazonBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation));
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            object ResultObject = serializer.DeserializeObject(ResultJSON);
            object[] ResultsArray = ((object[])((object[])ResultObject)[1]);
            for (int i = 0; i < ResultsArray.Length; i++)
            {
                var ResultString = (string)(ResultsArray[i]);
                var Result = new SearchResult(ResultString);
                Result.AddAmazonBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(Result);
            }
        }

        private void EbaySuggest(BaseSearchItem SearchItem)
        {
            var ResultJSON = GetHTMLFromURL(EbayBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation));
            // Cuts out the text between sug":[ and the next closing bracket, then splits it on the
            // quote-comma-quote separator. For example, "red shoes","red dress" splits into "red
            // shoes and red dress", and removing the remaining quotes leaves the two keywords.
            ResultJSON = StringFromTo(ResultJSON, "sug\":[","]");
            var ResultsArray = ResultJSON.Split(new string[] { "\",\"" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < ResultsArray.Length; i++)
            {
                var ResultString = ResultsArray[i];
                ResultString = ResultString.Replace("\"", "");
                var Result = new SearchResult(ResultString);
                Result.AddEbayBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(Result);
            }
        }

        /// <summary>
        /// The idle and scan panel visibilities are complementary, and both are derived from
        /// Active.
        /// </summary>
        public Visibility IdlePanelVisibility
        {
            get
            {
                if (Active) return Visibility.Collapsed;                
                return Visibility.Visible;
            }
        }
        public Visibility ScanPanelVisibility
        {
            get
            {
                if (!Active) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// The pause and resume button visibilities are complementary, and both are derived from
        /// Enabled.
        /// </summary>
        public Visibility PauseButtonVisibility
        {
            get
            {
                if (!Enabled) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility ResumeButtonVisibility
        {
            get
            {
                if (Enabled) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public int Count
        {
            get { return SearchQueue.Count; }
        }
        /// <summary>
        /// While paused, the getter returns "Paused" and ignores the stored text, which is kept and
        /// shown again once Enabled is true. The setter refreshes every bound field, not only this
        /// one.
        /// </summary>
        public string ScanText
        {
            set
            {
                _ScanText = value;
                RefreshUIFields();
            }
            get {
                if (!Enabled) return "Paused";
                return _ScanText;
            }            
        }

        /// <summary>
        /// Returns the text between the first FromString and the next ToString after it, with both
        /// markers excluded. For example, with x data="abc" y and the marker data=", StartIndex is
        /// 2, the closing quote is found at 11, the cut gives data="abc, and dropping the
        /// 6-character marker leaves abc. Throws ArgumentOutOfRangeException if either marker is
        /// absent, because IndexOf then returns -1.
        /// </summary>
        private static string StringFromTo(string SearchString, string FromString, string ToString)
        {
            int StartIndex = SearchString.IndexOf(FromString);
            int EndIndex = SearchString.IndexOf(ToString, StartIndex + FromString.Length);
            string Result = SearchString.Substring(StartIndex, EndIndex - StartIndex);
            Result = Result.Substring(FromString.Length);
            return Result;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached; RefreshUIFields routes all of its
        /// notifications through here.
        /// </summary>
        protected void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
