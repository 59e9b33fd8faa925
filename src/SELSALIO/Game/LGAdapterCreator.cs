/*
 * Chooses a game adapter by name: offline game names get null, every other name gets a standard
 * adapter.
 */
namespace SELSALIO.Game
{
    public class LGAdapterCreator : SELSALIO.Common.LGObject
    {
        public static ILGAdapter adapter(string gameName)
        {
            if (LGGames.isOfflineGame(gameName))
                return null;

            return new LGAdapterStandard(gameName);
        }
    }
}
