/*
 * Holds per-player final results of a game and, in the second class, of a round. The results sit
 * in parallel ArrayLists that stay aligned by index: each add call appends one value to every
 * list, so entry i of each list belongs to the user at index i, and count reports the length of
 * the user list. Accessors cast the boxed values back. Users and strings use as, so a wrong type
 * gives null, while ints use a direct cast, so a wrong type throws InvalidCastException.
 */
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data
{
    public class LGMGameResult : LGMGameObject
    {
        public ArrayList m_users;
        public ArrayList m_cashes;
        public ArrayList m_ratesAfter;
        public ArrayList m_ratesBefore;
        public ArrayList m_results;
        public bool m_isIntermediate;

        public LGMGameResult()
        {
            m_users = new ArrayList();
            m_cashes = new ArrayList();
            m_ratesAfter = new ArrayList();
            m_ratesBefore = new ArrayList();
            m_results = new ArrayList();
        }

        /// <summary>
        /// The lists stay aligned only while every entry goes through here; a direct Add to one of
        /// the public lists shifts its indexes against the others.
        /// </summary>
        public void add(LGMUser user, int cash, int rateAfter, int rateBefore, string result)
        {
            m_users.Add(user);
            m_cashes.Add(cash);
            m_ratesAfter.Add(rateAfter);
            m_ratesBefore.Add(rateBefore);
            m_results.Add(result);
        }

        public int count()
        {
            return m_users.Count;
        }

        public LGMUser user(int i)
        {
            return m_users[i] as LGMUser;
        }

        public int cash(int i)
        {
            // An index outside 0..count()-1 throws ArgumentOutOfRangeException from ArrayList, as
            // in every accessor below.
            return (int)m_cashes[i];
        }

        public int rateBefore(int i)
        {
            return (int)m_ratesBefore[i];
        }

        public int rateAfter(int i)
        {
            return (int)m_ratesAfter[i];
        }

        public string result(int i)
        {
            return m_results[i] as string;
        }
    }

    public class LGMGameRoundResult : LGMGameObject
    {
        public ArrayList m_users;
        public ArrayList m_roundScores;
        public ArrayList m_roundResults;
        public ArrayList m_gameScores;
        public ArrayList m_gameResults;
        public bool m_isIntermediate;

        public LGMGameRoundResult()
        {
            m_users = new ArrayList();
            m_roundScores = new ArrayList();
            m_roundResults = new ArrayList();
            m_gameScores = new ArrayList();
            m_gameResults = new ArrayList();
        }

        /// <summary>
        /// Uses the same parallel-list scheme as the game result, storing a round score and result
        /// and a game score and result for each user.
        /// </summary>
        public void add(LGMUser user, int roundscore, string roundresult, int gamescore, string gameresult)
        {
            m_users.Add(user);
            m_roundScores.Add(roundscore);
            m_roundResults.Add(roundresult);
            m_gameScores.Add(gamescore);
            m_gameResults.Add(gameresult);
        }

        public int count()
        {
            return m_users.Count;
        }

        public LGMUser user(int i)
        {
            return m_users[i] as LGMUser;
        }

        public int roundScore(int i)
        {
            return (int)m_roundScores[i];
        }

        public string roundResult(int i)
        {
            return m_roundResults[i] as string;
        }

        public int gameScore(int i)
        {
            return (int)m_gameScores[i];
        }

        public string gameResult(int i)
        {
            return m_gameResults[i] as string;
        }
    }
}
