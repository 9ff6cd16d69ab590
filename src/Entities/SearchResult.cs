/*
 * Represents one suggested keyword and records, for each suggestion service, the distinct base
 * terms whose queries returned it. Each Add method ignores a term already recorded for that
 * service. Otherwise it stores the term and raises change events for that service's count and for
 * SumCount, so a bound view updates both values. Counts are read from the set sizes on each
 * access, so no totals are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace KeywordResearchNinja.Entities
{
    public class SearchResult : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned in the constructor, and no change event is ever raised for it.
        /// </summary>
        public string Keyword { get; protected set; }

        /// <summary>
        /// The sets use the default string comparer, which is case-sensitive, so base terms that
        /// differ only in case are counted separately.
        /// </summary>
        public HashSet<string> GoogleBaseTerms;
        public HashSet<string> YouTubeBaseTerms;
        public HashSet<string> BingBaseTerms;
        public HashSet<string> YahooBaseTerms;
        public HashSet<string> AmazonBaseTerms;
        public HashSet<string> EbayBaseTerms;

        public SearchResult(string Keyword)
        {
            GoogleBaseTerms = new HashSet<string>();
            YouTubeBaseTerms = new HashSet<string>();
            BingBaseTerms = new HashSet<string>();
            YahooBaseTerms = new HashSet<string>();
            AmazonBaseTerms = new HashSet<string>();
            EbayBaseTerms = new HashSet<string>();
            this.Keyword = Keyword;
        }

        public void AddGoogleBaseTerm(string BaseTerm)
        {
            // A duplicate returns before notifying, so counts and events change only when a new
            // base term arrives; every service below follows the same pattern.
            if (GoogleBaseTerms.Contains(BaseTerm)) return;
            GoogleBaseTerms.Add(BaseTerm);
            OnPropertyChanged("GoogleCount");
            OnPropertyChanged("SumCount");
        }

        public int GoogleCount
        {
            get { return GoogleBaseTerms.Count; }
        }

        public void AddYouTubeBaseTerm(string BaseTerm)
        {
            if (YouTubeBaseTerms.Contains(BaseTerm)) return;
            YouTubeBaseTerms.Add(BaseTerm);

            OnPropertyChanged("YouTubeCount");
            OnPropertyChanged("SumCount");
        }

        public int YouTubeCount
        {
            get { return YouTubeBaseTerms.Count; }
        }

        public void AddBingBaseTerm(string BaseTerm)
        {
            if (BingBaseTerms.Contains(BaseTerm)) return;
            BingBaseTerms.Add(BaseTerm);
            OnPropertyChanged("BingCount");
            OnPropertyChanged("SumCount");
        }

        public int BingCount
        {
            get { return BingBaseTerms.Count; }
        }

        public void AddYahooBaseTerm(string BaseTerm)
        {
            if (YahooBaseTerms.Contains(BaseTerm)) return;
            YahooBaseTerms.Add(BaseTerm);
            OnPropertyChanged("YahooCount");
            OnPropertyChanged("SumCount");
        }

        public int YahooCount
        {
            get { return YahooBaseTerms.Count; }
        }

        public void AddAmazonBaseTerm(string BaseTerm)
        {
            if (AmazonBaseTerms.Contains(BaseTerm)) return;
            AmazonBaseTerms.Add(BaseTerm);
            OnPropertyChanged("AmazonCount");
            OnPropertyChanged("SumCount");
        }

        public int AmazonCount
        {
            get { return AmazonBaseTerms.Count; }
        }

        public void AddEbayBaseTerm(string BaseTerm)
        {
            if (EbayBaseTerms.Contains(BaseTerm)) return;
            EbayBaseTerms.Add(BaseTerm);
            OnPropertyChanged("EbayCount");
            OnPropertyChanged("SumCount");
        }

        public int EbayCount
        {
            get { return EbayBaseTerms.Count; }
        }
        
        /// <summary>
        /// Sum of the six set sizes. For example, a keyword returned for two base terms on Google
        /// and one on Bing reads 3.
        /// </summary>
        public int SumCount {
            get {
                return 
                YouTubeBaseTerms.Count +
                GoogleBaseTerms.Count + 
                BingBaseTerms.Count + 
                YahooBaseTerms.Count + 
                AmazonBaseTerms.Count + 
                EbayBaseTerms.Count;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
