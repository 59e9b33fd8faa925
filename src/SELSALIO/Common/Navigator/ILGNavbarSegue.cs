/*
 * Declares what a navbar segue handles: opening a table and updating the play and watch locations,
 * each with a Pass variant.
 */
using SELSALIO.Models;

namespace SELSALIO.Common.Navigator
{
    public interface ILGNavbarSegue
    {
        void open(LGMTable table);
        void updateLocationPlay();
        void updateLocationPlayPass();
        void updateLocationWatch();
        void updateLocationWatchPass();
    }
}
