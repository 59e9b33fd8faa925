using SELSALIO.Common;

namespace SELSALIO.Game
{
    /// <summary>
    /// A server-run game: the player's choice goes to the server, which answers with offers and turns.
    /// </summary>
    public interface ILGGameCentralized2
    {
        void gameTurnMake(LGData turn);
    }
}
