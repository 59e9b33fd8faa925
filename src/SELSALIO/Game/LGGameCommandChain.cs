using SELSALIO.Common;

namespace SELSALIO.Game
{
    /// <summary>
    /// An action that another place is responsible for (place 1 shuffles, the current place ends the game):
    /// the reaction waits while a vote on the subject is put to the table (through the adapter, which
    /// follows eventVote / eventClose), and runs if that vote passes. closeVoting drops it once the state
    /// moved on.
    /// </summary>
    public class LGGameCommandChain : LGObject
    {
        public static string eventVote = "/event/game/chain/vote";
        public static string eventClose = "/event/game/chain/close";

        public LGCallback reaction;
        public string subject;
        public int m_place;
        public bool m_voting;

        public LGGameCommandChain(int myPlace)
        {
            m_place = myPlace;
        }

        public void vote()
        {
            m_voting = true;
            eventSend(eventVote, this, 0);
        }

        public void closeVoting()
        {
            if (!m_voting)
                return;
            m_voting = false;
            reaction = null;
            eventSend(eventClose, this, 0);
        }

        // The table voted for the subject: the reaction runs.
        public void passed()
        {
            if (!m_voting)
                return;
            m_voting = false;
            LGCallback r = reaction;
            reaction = null;
            if (r != null)
                r.execute();
        }

        public override void destroy()
        {
            closeVoting();
            base.destroy();
        }
    }
}
