using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Data;

namespace SELSALIO.Game
{
    /// <summary>
    /// A server-run game (Nardi): the server deals the rounds and offers each place its turns; the
    /// player's choice goes back through gameTurnMake. The adapter hands the table's pushes to the root*
    /// calls below, which update the model and the places' clocks, then call the hooks.
    /// </summary>
    public abstract class LGGameCentralizedBase : LGGameBase, ILGGameCentralized2
    {
        public void gameTurnMake(LGData turn)
        {
            root.gameTurnMake(turn);
        }

        public void rootRoundBegin(LGMError error, LGData data)
        {
            m_model.clear();
            m_roundRun = true;
            onRoundBegin(error, data);
            m_model.roundBegin(true);
        }

        // <result><user id result score scoreraund/>...</result>
        public void rootRoundEnd(LGMError error, LGData data)
        {
            m_roundRun = false;
            foreach (LGMPlace p in m_table.m_places) root.gameStopTimerForPlace(p);
            LGMGameRoundResult result = new LGMGameRoundResult();
            LGData users = data.node("result");
            for (int i = 0; users != null && i < users.nodeCount(); i++)
            {
                LGData u = users.node(i);
                result.add(LGMUser.lgUser(u.attrInt("id")), u.attrInt("scoreraund"), u.attrStr("result"), u.attrInt("score"), u.attrStr("result"));
            }
            m_model.roundEnd(result);
            onRoundEnd(error, data);
        }

        // <user id><turn/></user><place id turntime gametime/>: the place's clock runs from the offer.
        public void rootTurnOffer(LGMError error, LGData data, LGMPlace place)
        {
            foreach (LGMPlace p in m_table.m_places) root.gameStopTimerForPlace(p);
            root.gameSetUpCurrentTurnTimerAndGameTimer(data.attrInt("place.turntime"), data.attrInt("place.gametime"), place);
            root.gameStartTimerForPlace(place);
            m_model.turnOffer(m_model.placeById(place.m_id));
            onTurnOffer(error, data, place);
        }

        // <user id/>... in place order, the acting one with <turn/>; then <place id/>
        public void rootTurnMake(LGMError error, LGData data, LGMPlace place)
        {
            root.gameStopTimerForPlace(place);
            m_model.turnMake(true, m_model.placeById(place.m_id));
            onTurnMake(error, data, place);
            onTurnMake(error, data);
        }

        public void rootTurnTimeIsUpForPlace(LGMPlace place)
        {
            m_model.turnTimeIsUpForPlace(m_model.placeById(place.m_id));
        }

        public void rootGameTimeIsUpForPlace(LGMPlace place)
        {
            m_model.gameTimeIsUpForPlace(m_model.placeById(place.m_id));
        }

        protected virtual void onRoundBeginOffer(LGMError error) {}
        protected virtual void onRoundBeginVote(LGMError error, LGMPlace place, bool vote) {}
        protected virtual void onRoundBegin(LGMError error, LGData data) {}
        protected virtual void onRoundEnd(LGMError error, LGData data) {}
        protected virtual void onSurrenderOffer(LGMError error) {}
        protected virtual void onSurrenderVote(LGMError error, LGMPlace place, bool vote) {}
        protected virtual void onSurrender(LGMError error) {}
        protected virtual void onDrawOffer(LGMError error) {}
        protected virtual void onDrawVote(LGMError error, LGMPlace place, bool vote) {}
        protected virtual void onDraw(LGMError error) {}
        protected virtual void onTurnOffer(LGMError error, LGData data, LGMPlace place) {}
        protected virtual void onTurnOffers(LGMError error, LGData data, List<LGMPlace> places) {}
        protected virtual void onTurnOfferCancel(LGMError error, LGMPlace place) {}
        protected virtual void onTurnMake(LGMError error, LGData data) {}
        protected virtual void onTurnMake(LGMError error, LGData data, LGMPlace place) {}
    }
}
