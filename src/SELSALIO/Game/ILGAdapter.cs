using SELSALIO.Models;

namespace SELSALIO.Game
{
    /// <summary>
    /// What LGSGame asks of the game behind a table.
    /// </summary>
    public interface ILGAdapter
    {
        bool createGame(LGMTable table, LGSGame window);
        void destroy(bool down);
        bool isCreated();
        void hardButtonPress();
        void showGame();
        void hideGame();
        void sleepGame();
        bool wakeGame();
    }
}
