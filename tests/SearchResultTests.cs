/*
 * Checks with xUnit that SearchResult counts each distinct base term once per site, adds the site
 * counts into a total, and raises change notifications only when a term is new.
 */
using System.Collections.Generic;
using KeywordResearchNinja.Entities;
using Xunit;

namespace KeywordResearchNinja.Tests
{
    public class SearchResultTests
    {
        [Fact]
        public void BaseTermCountsOncePerSiteAndSumAddsAllSites()
        {
            var result = new SearchResult("shoes a");
            result.AddGoogleBaseTerm("shoes");
            result.AddGoogleBaseTerm("shoes");
            result.AddGoogleBaseTerm("boots");
            result.AddYouTubeBaseTerm("shoes");
            result.AddBingBaseTerm("shoes");
            result.AddYahooBaseTerm("shoes");
            result.AddAmazonBaseTerm("shoes");
            result.AddEbayBaseTerm("shoes");
            result.AddEbayBaseTerm("shoes");

            Assert.Equal(2, result.GoogleCount);
            Assert.Equal(1, result.EbayCount);
            // Google has two distinct terms and the other five sites one each, so 2 + 1 + 1 + 1 +
            // 1 + 1 = 7.
            Assert.Equal(7, result.SumCount);
        }

        [Fact]
        public void NewBaseTermRaisesSiteCountAndSumCountButRepeatRaisesNothing()
        {
            var result = new SearchResult("shoes a");
            var raised = new List<string>();
            result.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            result.AddBingBaseTerm("shoes");
            // The order is checked too: the site count is raised before the total.
            Assert.Equal(new[] { "BingCount", "SumCount" }, raised);

            raised.Clear();
            // A repeated term leaves both counts unchanged, so no event fires.
            result.AddBingBaseTerm("shoes");
            Assert.Empty(raised);
        }
    }
}
