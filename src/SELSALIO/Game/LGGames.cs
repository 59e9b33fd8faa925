/*
 * Maps game name strings to support status, offline status, game objects and version strings.
 * Names are compared exactly and case-sensitively, so any other spelling counts as unknown.
 * createGame first checks the supported list, then builds a Nardi game for the two nardi names and
 * a Durak game for every durak2 name, offline ones included. The version helpers fall back to
 * "1.0" for names they don't list, and versionForGameWithName joins the server and client versions
 * around a fixed middle part.
 */
using SELSALIO.Common;
using SELSALIO.Game.Nardi;
using SELSALIO.Game.Durak;

namespace SELSALIO.Game
{
    public class LGGames : LGObject
    {
        /// <summary>
        /// The five offline names here also appear in isOfflineGame; a name added only there would
        /// make createGame return null for it.
        /// </summary>
        public static bool isSupportedGame(string name)
        {
            return
                (name == "nardik") ||
                (name == "nardid") ||
                (name == "durak2_dozavala") ||
                (name == "durak2_perevodnoy") ||
                (name == "durak2_podkidnoy") ||
                (name == "durak2_teams") || 
                (name == "durak2_teams_p") || 
                (name == "durak2_dozavala_offline") ||
                (name == "durak2_perevodnoy_offline") ||
                (name == "durak2_offline") ||
                (name == "durak2_teams_offline") ||
                (name == "durak2_teams_p_offline");
        }

        public static bool isCasinoGame(string name)
        {
            return false;
        }

        /// <summary>
        /// Holds only names that isSupportedGame also accepts; LGAdapterCreator.adapter uses it to
        /// hand these names a null adapter.
        /// </summary>
        public static bool isOfflineGame(string name)
        {
            return (
                name == "durak2_dozavala_offline" ||
                name == "durak2_perevodnoy_offline" ||
                name == "durak2_offline" ||
                name == "durak2_teams_offline" ||
                name == "durak2_teams_p_offline");
        }

        public static LGGameBase createGame(string name)
        {
            // Rejects unknown names before the comparisons below, including null, since string ==
            // returns false against each literal rather than throwing.
            if (!isSupportedGame(name))
                return null;

            if (name == "nardik")
                return new LGANardi();
            if (name == "nardid")
                return new LGANardi();
            if (name == "durak2_dozavala")
                return new LGADurak();
            if (name == "durak2_perevodnoy")
                return new LGADurak();
            if (name == "durak2_podkidnoy")
                return new LGADurak();
            if (name == "durak2_teams")
                return new LGADurak();
            if (name == "durak2_teams_p")
                return new LGADurak();

            // offline
            if (name == "durak2_dozavala_offline")
                return new LGADurak();
            if (name == "durak2_perevodnoy_offline")
                return new LGADurak();
            if (name == "durak2_offline")
                return new LGADurak();
            if (name == "durak2_teams_offline")
                return new LGADurak();
            if (name == "durak2_teams_p_offline")
                return new LGADurak();

            // unknown game
            return null;
        }

        public static LGObject createAI(string name)
        {
            if (!isSupportedGame(name))
                return null;

            return null;
        }

        /// <summary>
        /// Offline durak2 names are not listed, so they share the "1.0" fallback with unknown
        /// names.
        /// </summary>
        public static string serverVersionForGameWithName(string name)
        {
            if (name == "nardik")
                return "1.0";
            if (name == "nardid")
                return "1.0";
            if (name == "durak2_dozavala")
                return "1.1";
            if (name == "durak2_perevodnoy")
                return "1.1";
            if (name == "durak2_podkidnoy")
                return "1.1";
            if (name == "durak2_teams")
                return "1.1";
            if (name == "durak2_teams_p")
                return "1.1";

            return "1.0";
        }

        /// <summary>
        /// Lists the same online names as serverVersionForGameWithName, but the durak2 modes report
        /// "1.8" here against "1.1" on the server side.
        /// </summary>
        public static string clientVersionForGameWithName(string name)
        {
            if (name == "nardik")
                return "1.0";
            if (name == "nardid")
                return "1.0";
            if (name == "durak2_dozavala")
                return "1.8";
            if (name == "durak2_perevodnoy")
                return "1.8";
            if (name == "durak2_podkidnoy")
                return "1.8";
            if (name == "durak2_teams")
                return "1.8";
            if (name == "durak2_teams_p")
                return "1.8";

            return "1.0";
        }

        /// <summary>
        /// Example: "durak2_teams" gives "1.1,0.0,1.8", while "durak2_offline" or an unknown name
        /// gives "1.0,0.0,1.0".
        /// </summary>
        public static string versionForGameWithName(string name)
        {
            return serverVersionForGameWithName(name) + ",0.0," + clientVersionForGameWithName(name);
        }
    }
}
