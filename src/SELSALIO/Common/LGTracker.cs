/*
 * Provides tracking calls for start-up, launch, events and purchases; every body is empty, so
 * calling them has no effect.
 */
namespace SELSALIO.Common
{
    public class LGTracker
    {
        public void gaTrackInit()
        {
        }

        public void gaTrackLaunch()
        {
        }

        public void gaTrackEvent(string category, string label, int value)
        {
        }

        public void gaTrackBuy(string kind, string transactionId, string title, string sku, string currency, string price, string amount, int x)
        {
        }
    }
}
