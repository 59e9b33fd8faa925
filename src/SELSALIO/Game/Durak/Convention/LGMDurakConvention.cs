/*
 * Holds the Durak table settings (game type, team mode, rules and deck) on top of the shared
 * convention, and reads and writes them as integer attributes. On load, the adapter's game handle
 * overrides the stored game type and team flag for the handles it recognises. loadDefault either
 * replays a saved convention or sets fixed defaults. In both cases a team game then gets four
 * places.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using UnityEngine;

namespace SELSALIO.Game.Durak.Convention
{
    public class LGMDurakConvention : LGMGameConvention
    {
        /// <summary>
        /// Set to 1, 2 or 3 by the handle mapping below. Other values can only come from stored
        /// data.
        /// </summary>
        public int m_gameType;
        public bool m_team;
        public int m_rules;
        public int m_deck;

        public LGMDurakConvention()
        {
            m_gameType = 1;
            m_team = false;
            m_rules = 1;
            m_deck = 1;
        }

        protected sealed override void doLoadConvention(LGData d)
        {
			// teamplay is stored as 1 or 0, matching doSaveConvention. Any value other than 1
			// reads as false.
			m_team = d.attrInt("teamplay") == 1;
			m_gameType = d.attrInt("gametype");
			m_rules = d.attrInt("rules");
			m_deck = d.attrInt("deck");
            // These checks run after the stored attributes are read, so a recognised handle always
            // wins over saved data. An unrecognised handle keeps the stored values. Each check
            // compares distinct strings, so at most one branch applies.
            if (m_adapter.gameHandle() == "durak2_podkidnoy" || m_adapter.gameHandle() == "durak2_offline")
            {
                m_gameType = 1;
                m_team = false;
            }
            if (m_adapter.gameHandle() == "durak2_perevodnoy" || m_adapter.gameHandle() == "durak2_perevodnoy_offline")
            {
                m_gameType = 2;
                m_team = false;
            }
            if (m_adapter.gameHandle() == "durak2_dozavala" || m_adapter.gameHandle() == "durak2_dozavala_offline")
            {
                m_gameType = 3;
                m_team = false;
            }
            if (m_adapter.gameHandle() == "durak2_teams" || m_adapter.gameHandle() == "durak2_teams_offline")
            {
                m_gameType = 1;
                m_team = true;
            }
            if (m_adapter.gameHandle() == "durak2_teams_p" || m_adapter.gameHandle() == "durak2_teams_p_offline")
            {
                m_gameType = 2;
                m_team = true;
            }
        }

        protected sealed override void doSaveConvention(LGData d)
        {
            // insurance, team_size and teams are always written as fixed values, whatever the
            // current state. The four fields that follow are written in the same form that
            // doLoadConvention reads them.
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);
            d.attrAddStr("teams", "");
            d.attrAddInt("teamplay", m_team ? 1 : 0);
            d.attrAddInt("gametype", m_gameType);
            d.attrAddInt("rules", m_rules);
            d.attrAddInt("deck", m_deck);
        }

        /// <summary>
        /// Bet is always chip price times chip count, here 2500 × 1 = 2500.
        /// </summary>
        void setDefaultBet()
        {
            m_chipPrice = 2500;
            m_chipCount = 1;
            m_bet = m_chipPrice * m_chipCount;
        }

        public override void loadDefault()
        {
            LGData data = restoreConvention();
            if (data != null)
            {
                loadConvention(data);
                // The bet is recomputed from the loaded chip price and count, so it stays their
                // product whatever bet value was stored.
                m_bet = m_chipPrice * m_chipCount;
            }
            else
            {
                m_name = string.Empty;
                m_placeCount = 2;
                setDefaultBet();
                m_fee = 11;
                m_timeTurn = 20;
                m_timeGame = 60;
                m_password = string.Empty;
                m_private = false;
                m_watch = true;
                // Same handle-to-type mapping as doLoadConvention. For an unrecognised handle,
                // m_gameType and m_team keep whatever they held before.
                if (m_adapter.gameHandle() == "durak2_podkidnoy" || m_adapter.gameHandle() == "durak2_offline")
                {
                    m_gameType = 1;
                    m_team = false;
                }
                if (m_adapter.gameHandle() == "durak2_perevodnoy" || m_adapter.gameHandle() == "durak2_perevodnoy_offline")
                {
                    m_gameType = 2;
                    m_team = false;
                }
                if (m_adapter.gameHandle() == "durak2_dozavala" || m_adapter.gameHandle() == "durak2_dozavala_offline")
                {
                    m_gameType = 3;
                    m_team = false;
                }
                if (m_adapter.gameHandle() == "durak2_teams" || m_adapter.gameHandle() == "durak2_teams_offline")
                {
                    m_gameType = 1;
                    m_team = true;
                }
                if (m_adapter.gameHandle() == "durak2_teams_p" || m_adapter.gameHandle() == "durak2_teams_p_offline")
                {
                    m_gameType = 2;
                    m_team = true;
                }
				m_rules = 1;
				m_deck = 1;
            }
            // Runs after either branch, so a team game always has four places, even if saved data
            // stored another count. A non-team game keeps the loaded count, or 2 by default.
            if (m_team)
                m_placeCount = 4;
        }

        public override bool team()
        {
            return m_team;
        }
    }
}
