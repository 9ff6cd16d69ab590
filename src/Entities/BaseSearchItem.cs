/*
 * Describes one queued query for Scanner: a base term that may contain an asterisk placeholder,
 * the variation combined with it, and one flag for each suggestion service to query.
 */
namespace KeywordResearchNinja.Entities
{
    public class BaseSearchItem
    {
        public string SearchTerm { get; set; }
        public bool SearchGoogle { get; set; }
        public bool SearchYouTube { get; set; }
        public bool SearchBing { get; set; }
        public bool SearchYahoo { get; set; }
        public bool SearchAmazon { get; set; }
        public bool SearchEbay { get; set; }
        public string Variation { get; set; }
        
        public BaseSearchItem()
        {
        }        
    }
}
