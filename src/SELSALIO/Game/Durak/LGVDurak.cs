/*
 * Table view for Durak. It builds and destroys the trump, deck, discard and field views, turns
 * swipes, drags and buttons into model calls, and wobbles field cards during a take. Whichever of
 * onEnterAsPlayer, onGameBegin or onLoadRecoverData runs first while m_durak is null builds the
 * four views. m_durak therefore also marks that the views exist, and onDestroy clears it.
 * setAvailablePlacesForCard adds placeholder cards on the field for a card's legal targets, and
 * restoreField removes them again.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game.Durak
{
    public class LGVDurak : LGVGame
    {
        public LGVCardDeck m_deck;
        public LGVCardTrash m_trash;
        public LGVCardField m_field;
        public LGMDurak m_durak;
        public LGVCardTrump m_trump;
		int m_offset = 0;

		public LGVDurak() {}

		public override void onStart()
		{
			base.onStart();
		}

        // override
		protected sealed override void onEnterAsCreator() {}

        // override
		protected sealed override void onLeaveAsCreator() {}

        // override
		protected sealed override void onEnterAsWaiter() {}

        // override
		protected sealed override void onLeaveAsWaiter()
        {
			onDestroy();
		}

        // override
		protected sealed override void onEnterAsPlayer()
        {
            // The team background is picked by screen type and set on every entry as player,
            // before the early return below.
            if (m_model.m_convention.team())
            {
                if (LGApplication.app().isLong())
                {
                    find<UITexture>("back22").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("long/back_2x2_p"));
                }
                else
                {
                    find<UITexture>("back22").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("wide/back_2x2_p"));
                }
            }
			// A non-null m_durak means the views were already built. Returning here avoids
			// creating a second set.
			if (m_durak != null) {return;}
			m_durak = m_model as LGMDurak;
			m_trump = LGVCardTrump.trump(m_durak.m_trump, "game/deckRussian/LGVCardTrump", this, "Trump", "Suitt", false, false);
			m_deck = LGVCardDeck.deck(m_durak.m_deck, "game/deckRussian/LGVDeck", this, "Deck", "game/deckRussian/LGVCard");
			m_trash = LGVCardTrash.trash(m_durak.m_trash, "game/deckRussian/LGVTrash", this, "Trash", true);
			m_field = LGVCardField.field(m_durak.m_field, "game/deckRussian/LGVField", this, "Field", 0, "game/deckRussian/LGVCard");
		}

        // override
		protected sealed override void onLeaveAsPlayer()
        {
			onDestroy();
		}

        // override
		protected sealed override void onEnterAsWatcher()
        {
            if (m_model.m_convention.team())
            {
                if (LGApplication.app().isLong())
                {
                    find<UITexture>("back22").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("long/back_2x2_w"));
                }
                else
                {
                    find<UITexture>("back22").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("wide/back_2x2_w"));
                }
            }
		}

        // override
		protected sealed override void onLeaveAsWatcher()
        {
			onDestroy();
		}

        // override
		protected sealed override void onGameBegin(bool begin)
        {
			if (m_durak != null) {return;}
			m_durak = m_model as LGMDurak;
			m_trump = LGVCardTrump.trump(m_durak.m_trump, "game/deckRussian/LGVCardTrump", this, "Trump", "Suitt", false, false);
			m_deck = LGVCardDeck.deck(m_durak.m_deck, "game/deckRussian/LGVDeck", this, "Deck", "game/deckRussian/LGVCard");
			m_trash = LGVCardTrash.trash(m_durak.m_trash, "game/deckRussian/LGVTrash", this, "Trash", true);
			m_field = LGVCardField.field(m_durak.m_field, "game/deckRussian/LGVField", this, "Field", 0, "game/deckRussian/LGVCard");
        }

        // override
        protected sealed override void onDestroy()
        {
            // Clearing m_durak after destroying the views lets the next entry, game begin or
            // recovery build them again.
            foreach (LGVGameObject v in new LGVGameObject[] { m_trump, m_deck, m_trash, m_field })
                if (v != null)
                    NGUITools.Destroy(v.gameObject);
            m_durak = null;
        }

        // override
		protected sealed override void onLoadRecoverData(LGData data, bool immediate)
        {
			// With views already present, only refresh them. The trump shows the card while the
			// model is not empty and only the suit once it is. The caller's immediate flag applies
			// to this one field restore and is then reset to false.
			if (m_durak != null)
            {
                m_trump.m_showCard = !m_durak.isEmpty();
                m_trump.m_showSuit = m_durak.isEmpty();
				m_trump.update();
				m_field.m_immediate = immediate;
				m_field.restore();
				m_field.m_immediate = false;
				updateDurak();
				return;
			}
			// First recovery with no views yet: build them, without running the refresh above.
			m_durak = m_model as LGMDurak;
			m_trump = LGVCardTrump.trump(m_durak.m_trump, "game/deckRussian/LGVCardTrump", this, "Trump", "Suitt", false, false);
			m_deck = LGVCardDeck.deck(m_durak.m_deck, "game/deckRussian/LGVDeck", this, "Deck", "game/deckRussian/LGVCard");
			m_trash = LGVCardTrash.trash(m_durak.m_trash, "game/deckRussian/LGVTrash", this, "Trash", true);
			m_field = LGVCardField.field(m_durak.m_field, "game/deckRussian/LGVField", this, "Field", 0, "game/deckRussian/LGVCard");
		}

        /// <summary>
        /// Forwards to the local seat's view. Does nothing if the views are not built or there is
        /// no local seat.
        /// </summary>
        public void updateDurak()
        {
            if (m_durak == null)
            {
                return;
            }
            LGMGamePlace place = m_durak.placeMy();
            if (place != null)
            {
                (place.m_view as LGVDurakPlaceMy).updateDurak();
            }
        }

        /// <summary>
        /// getAvail gives, for a card id, the list of field slots it may go to. For each slot a
        /// model-less placeholder card view is created. It replaces the existing entry if the slot
        /// is inside the field list, or is appended otherwise, and it is also registered in the
        /// local hand's available cards. For example, with 3 field entries and targets {1, 3},
        /// entry 1 is replaced and one view is appended. Returns true only when there is exactly
        /// one target.
        /// </summary>
        public override bool setAvailablePlacesForCard(int card)
        {
			List<int> list = m_durak.getAvail()[card];
			if (list.Count == 0)
			{
				return false;
			}
			LGMGamePlace place = m_durak.placeMy();
			if (place == null)
			{
				return false;
			}
			foreach (int i in list)
			{
				LGVCard view = LGVCard.card("game/deckRussian/LGVCard", this);
				view.m_index = i;
				if (i < m_field.cards().Count)
				{
					m_field.cards()[i] = view;
				}
				else
				{
					m_field.cards().Add(view);
				}
				(place.m_view as LGVDurakPlaceMy).m_hand.m_availCards.Add(view);
			}
			// Placeholders take their rotation from the selected card's view in the local hand.
			m_field.m_rotationTemplate = (place as LGMDurakPlace).m_hand.cardFind(card).m_view;
			m_field.displayCards();
			if (list.Count == 1)
			{
				return true;
			}
            return false;
        }

        /// <summary>
        /// Undoes setAvailablePlacesForCard by removing entries that have no model. Such an entry
        /// is removed from the list only when it is last and at an even index; otherwise it is set
        /// to null so later slots keep their indices. For example, with 5 entries, a placeholder at
        /// index 4 is removed, leaving 4 entries, while one at index 3 becomes null.
        /// </summary>
        public override void restoreField()
        {
            m_field.m_rotationTemplate = null;
            for (int i = 0 ; i < m_field.cards().Count ; i++)
            {
                if (m_field.cards()[i] == null)
                {
                    continue;
                }
                if (m_field.cards()[i].m_model == null)
                {
                    if (i == m_field.cards().Count - 1 && i % 2 == 0)
                    {
                        m_field.cards().RemoveAt(i);
                    }
                    else
                    {
                        m_field.cards()[i] = null;
                    }
                }
            }
            m_field.displayCards();
        }

        /// <summary>
        /// Only direction 2 plays a card, sending it to the first target listed for it. Other
        /// directions return false. The card needs at least one listed target.
        /// </summary>
        public override bool onSwipe(LGVGameObject obj, int direction)
        {
            if (direction == 2)
            {
				logMsg("Turn Card");
				LGVCard card = obj as LGVCard;
				m_durak.turn(card.m_model.m_id, m_durak.getAvail()[card.m_model.m_id][0]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A drag plays the card straight to the slot it was dropped on.
        /// </summary>
        public override bool onDrag(LGVGameObject obj, int place, LGVGameObject dst)
        {
            logMsg("Turn Card");
            LGVCard card = obj as LGVCard;
            m_durak.turn(card.m_model.m_id, place);
            return true;
        }

        /// <summary>
        /// The red button is the take action and the green button is pass. Their visibility and
        /// titles are set in LGVDurakPlaceMy.updateDurak.
        /// </summary>
        public override void onButtonRedTouch(LGVGamePlaceMy place)
        {
			logMsg("Take");
			m_durak.take();
		}

        public override void onButtonGreenTouch(LGVGamePlaceMy place)
        {
			logMsg("Pass");
			m_durak.pass();
		}

		/// <summary>
		/// Each non-null field card turns -5 over 0.15. onRotateEnd1 and onRotateEnd2 then hand
		/// over to each other, turning +5 and -5 in turn, so the rocking repeats until takeFinish
		/// clears the callback.
		/// </summary>
		public void takeStart()
        {
            foreach (LGVCard v in m_field.cards())
			{
                if (v == null) {continue;}
                v.onRotateEnd = onRotateEnd1;
                v.rotate2(-5.0f, 0.15f, 0);
			}
        }

        /// <summary>
        /// Only sets the callback, so the card joins the rocking when its current rotation ends.
        /// </summary>
        public void takeAdd(LGVCard v)
        {
            if (v == null) {return;}
			v.onRotateEnd = onRotateEnd1;
        }

		void onRotateEnd1(LGVObject o)
        {
            o.onRotateEnd = onRotateEnd2;
			o.rotate2(5.0f, 0.15f, 0);
		}

		void onRotateEnd2(LGVObject o)
        {
            o.onRotateEnd = onRotateEnd1;
			o.rotate2(-5.0f, 0.15f, 0);
		}

        /// <summary>
        /// Clearing the callback ends the chain after each card's current rotation.
        /// </summary>
        public void takeFinish()
        {
            foreach (LGVCard v in m_field.cards())
			{
                if (v == null) {continue;}
                v.onRotateEnd = null;
			}
        }
    }
}
