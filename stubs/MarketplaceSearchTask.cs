// Stand-in for the phone's store app (Microsoft.Phone.Tasks.MarketplaceSearchTask): Show writes
// "marketplace search: <terms>" to standard output instead of opening the store.
using System;

namespace Microsoft.Phone.Tasks
{
    public class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }

        public void Show()
        {
            Console.WriteLine("marketplace search: " + SearchTerms);
        }
    }
}
