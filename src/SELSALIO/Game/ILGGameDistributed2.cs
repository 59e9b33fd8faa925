using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game
{
    /// <summary>
    /// A game's own requests and facts, as its views and models ask them.
    /// </summary>
    public interface ILGGameDistributed2
    {
        string gameHandle();
        int roomId();
        int gameId();
        int gameTable();
        int gameBet();
        int gameFee();
        bool isGameRun();
        bool isRoundRun();
        void gameApplyConvention(LGMGameConvention convention);
        void gamePlayerEnterToPlace();
        void gamePlayerEnterToPlace(int pid);
        void gameWatcherEnter();
        void gameAccept();
        void gameVotingDraw();
        void gameVotingSurrender();
        void gameVotingAccept();
        void gameVotingDecline();
        void gameDrop();
    }
}
