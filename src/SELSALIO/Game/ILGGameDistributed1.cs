/*
 * Lists the calls a game takes from its window and its table: root lifecycle calls for the view,
 * the adapter, sleep, show, hide, the hardware button and intentions, then table news for
 * creators, waiters, watchers and players. Calls for operations that can fail take an LGMError
 * first. Player changes also carry a map of ints to ints, the same type that LGVGame.placeOrder
 * takes.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game
{
    /// <summary>
    /// The window's and the table's calls into a game.
    /// </summary>
    public interface ILGGameDistributed1
    {
        void rootView(LGSGame window);
        void rootCreate(LGAdapterStandard adapter);
        void rootSleep();
        void rootDestroy(bool down);
        void rootShow();
        void rootHide();
        void rootHardButton();
        void rootIntention(int intention);
        void rootCreatorEnter(LGMTable table);
        void rootCreatorLeave(LGMError error);
        void rootWaiterEnter(LGMError error, LGMTable table, LGData data);
        void rootWaiterLeave(LGMError error);
        void rootWatcherEnter(LGMError error, LGMTable table, LGData data);
        void rootWatcherLeave(LGMError error);
        void rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order);
        void rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order);
        void rootWaiterAdd(LGMUser waiter);
        void rootWaiterDel(LGMUser waiter);
        void rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order);
        void rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order);
        void rootWatcherAdd(LGMUser watcher);
        void rootWatcherDel(LGMUser watcher);
        void rootGameAccept(LGMError error, LGMPlace place);
        void rootTop(LGMError error, LGData top);
        void rootGameEnd(LGData data);
        void rootError(LGMError error);
    }
}
