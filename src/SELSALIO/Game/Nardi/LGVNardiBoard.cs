/*
 * Draws the nardi board. It picks a background and a point-number overlay for the device shape and
 * the board colour, creates one view cell per model cell at the position of a matching layout
 * widget, and turns the whole board 180 degrees when the board colour is black. m_cells follows
 * model cell order, so the fixed indexes 0, 25, 26 and 27 name the bear-off and bar cells. While
 * the board turns, the overlay, both bear-off cells and their checkers are moved under the game
 * object, and they are moved back afterwards. A one-shot scheduled event refreshes every cell once
 * after creation.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Logic;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;

using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Module;

namespace SELSALIO.Game.Nardi
{
    public class LGVNardiBoard : LGVBoard
    {

        /// <summary>
        /// Overlay texture, cached in onCreate and moved in and out of the board hierarchy by the
        /// rotation callbacks.
        /// </summary>
        private UITexture m_razm;

        public LGVNardiBoard()
            : base()
        {
        }

        // ==================================================
        // private - virtual

        protected override void onCreate()
        {
            logMsg("<color=green><b>" +
                System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() +
                "</b></color>");

            // The base class calls these around a turn of the board, and they keep the overlay and
            // the bear-off cells out of the turning hierarchy.
            onRotateBegin = doOnRotateBegin;
            onRotateEnd = doOnRotateEnd;

            UnityEngine.Texture texture = null;

            // Phones choose between long and wide art; any other device uses the default image
            // path.
            if (LGApplication.app().isPhone())
            {
                if (LGApplication.app().isLong())
                {
                    texture = Resources.Load<Texture>(LGApplication.getPathToImg("long/doska"));
                }
                else
                {
                    texture = Resources.Load<Texture>(LGApplication.getPathToImg("wide/doska"));
                }
            }
            else
            {
                texture = Resources.Load<Texture>(LGApplication.getPathToImg("doska"));
            }

            find<UITexture>("BoardBG").mainTexture = texture;

            // Cached for the rotation callbacks; showRazmetka looks the same widget up again on
            // its own.
            m_razm = find<UITexture>("BoardRazm");
            showRazmetka();

            // One view cell per model cell, appended in model order. That order is what makes the
            // fixed indexes in whiteBearOffCell and the other accessors valid.
            foreach (LGMNardiCell modelCell in m_model.m_cells)
            {
                LGVNardiCell viewCell = null;

                // On a phone that is not long, every cell stays unturned. Elsewhere the white
                // bear-off cell turns -90 degrees and the black one 90.
                if (LGApplication.app().isPhone() == true && LGApplication.app().isLong() == false)
                {
                    viewCell = LGVBoardCell.cell("game/nardi/LGVNardiCell", m_game) as LGVNardiCell;
                }
                else
                {
                    if (modelCell.isWhiteBearOff() == true)
                    {
                        viewCell = LGVBoardCell.cell("game/nardi/LGVNardiCell", m_game) as LGVNardiCell;
                        viewCell.rotateTo(-90);
                    }
                    else if (modelCell.isBlackBearOff() == true)
                    {
                        viewCell = LGVBoardCell.cell("game/nardi/LGVNardiCell", m_game) as LGVNardiCell;
                        viewCell.rotateTo(90);
                    }
                    else
                    {
                        viewCell = LGVBoardCell.cell("game/nardi/LGVNardiCell", m_game) as LGVNardiCell;
                    }
                }
                // A failed cast ends onCreate here, so the remaining cells are not built and the
                // refresh event below is never scheduled.
                if (viewCell == null)
                {
                    return;
                }

                m_cells.Add(viewCell);

                // The position comes from a layout widget named Cell followed by the model id,
                // such as Cell 12; the cell takes that widget's local x and y.
                UIWidget widget = find<UIWidget>("Cell " + modelCell.m_id);
                viewCell.moveTo(widget.transform.localPosition.x, widget.transform.localPosition.y);
                viewCell.m_model = modelCell;
            }

            // Clears earlier subscriptions before registering the one-shot refresh.
            eventUnsignAll();
            eventSign("nardiBoardLateUpdate", doLateUpdate);
            eventSchedule("nardiBoardLateUpdate", 1, 1, 1, this);
        }

        protected override void onDestroy()
        {
            logMsg("<color=green><b>" +
                System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() +
                "</b></color>");

            eventUnsignAll();
        }

        private void doLateUpdate(LGEvent e)
        {
            // Unsubscribes and unschedules first, so the refresh runs once per board creation.
            // Cells are reached through each model cell's m_view rather than through m_cells.
            eventUnsign("nardiBoardLateUpdate", doLateUpdate);
            eventUnschedule("nardiBoardLateUpdate");

            foreach (LGMNardiCell modelCell in m_model.m_cells)
            {
                LGVNardiCell viewCell = (LGVNardiCell)modelCell.m_view;

                viewCell.update();
            }
        }

        public override void showRazmetka()
        {
            logMsg("<color=green><b>" +
                System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() +
                "</b></color>  m_model.m_color = " + m_model.m_color + " m_rotate = " + m_rotate);

            UnityEngine.Texture textureWhite = null;
            UnityEngine.Texture textureBlack = null;

            if (LGApplication.app().isPhone())
            {
                if (LGApplication.app().isLong())
                {
                    textureWhite = Resources.Load<Texture>(LGApplication.getPathToImg("long/razmetka_13-24"));
                    textureBlack = Resources.Load<Texture>(LGApplication.getPathToImg("long/razmetka_1-12"));
                }
                else
                {
                    textureWhite = Resources.Load<Texture>(LGApplication.getPathToImg("wide/razmetka_13-24"));
                    textureBlack = Resources.Load<Texture>(LGApplication.getPathToImg("wide/razmetka_1-12"));
                }
            }
            else
            {
                textureWhite = Resources.Load<Texture>(LGApplication.getPathToImg("razmetka_13-24"));
                textureBlack = Resources.Load<Texture>(LGApplication.getPathToImg("razmetka_1-12"));
            }

            UITexture razmetka = find<UITexture>("BoardRazm");

            // White shows the 13-24 overlay, and any other colour shows the 1-12 overlay. Both
            // textures are loaded on every call, but only one is applied.
            if (m_model.isWhite())
            {
                razmetka.mainTexture = textureWhite;
            }
            else
            {
                razmetka.mainTexture = textureBlack;
            }
        }

        private void doOnRotateBegin(LGVObject v)
        {
            // With no game object or no black bear-off cell, nothing is moved and the board turns
            // without reparenting.
            if (m_game == null)
            {
                return;
            }

            if (blackBearOffCell() == null)
            {
                return;
            }

            // Parenting these objects to the game object rather than the board keeps them out of
            // the board's turn; doOnRotateEnd puts them back under the board.
            m_razm.transform.parent = m_game.transform;

            blackBearOffCell().transform.parent = m_game.transform;
            whiteBearOffCell().transform.parent = m_game.transform;

            // A null checker list is skipped.
            if (blackBearOffCell().m_shashkas != null)
            {
                foreach (LGVShashka shashka in blackBearOffCell().m_shashkas)
                {
                    shashka.transform.parent = m_game.transform;
                }
            }

            if (whiteBearOffCell().m_shashkas != null)
            {
                foreach (LGVShashka shashka in whiteBearOffCell().m_shashkas)
                {
                    shashka.transform.parent = m_game.transform;
                }
            }
        }

        private void doOnRotateEnd(LGVObject v)
        {
            if (blackBearOffCell() == null)
            {
                return;
            }

            // Returns the same objects to the board transform once the turn has finished. The
            // guard mirrors doOnRotateBegin, except that m_game is not needed here.
            m_razm.transform.parent = this.transform;

            blackBearOffCell().transform.parent = this.transform;
            whiteBearOffCell().transform.parent = this.transform;

            if (blackBearOffCell().m_shashkas != null)
            {
                foreach (LGVShashka shashka in blackBearOffCell().m_shashkas)
                {
                    shashka.transform.parent = this.transform;
                }
            }

            if (whiteBearOffCell().m_shashkas != null)
            {
                foreach (LGVShashka shashka in whiteBearOffCell().m_shashkas)
                {
                    shashka.transform.parent = this.transform;
                }
            }
        }

        public override void onUpdate()
        {
            logMsg("<color=green><b>" +
                System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() +
                "</b></color>  m_rotate = " + m_rotate);

            // Nothing happens when the orientation already matches: turned and black, or unturned
            // and white. Example: m_rotate false with a black colour skips this test and the first
            // block, then turns to 180 below. m_rotate false with a colour that is neither white
            // nor black changes nothing.
            if ((m_rotate == true && m_model.isBlack() == true) ||
                (m_rotate == false && m_model.isWhite() == true))
            {
                return;
            }

            if (m_rotate == true)
            {
                // A non-zero m_partiya selects the three-argument rotateTo and zero selects the
                // one-argument form; the same choice is made for 180 below.
                if (((LGMNardi)m_model.m_model).m_partiya != 0)
                {
                    rotateTo(0, 1, 3);
                }
                else
                {
                    rotateTo(0);
                }

                LGVNardiCell viewCellWhiteBearOff = whiteBearOffCell();
                LGVNardiCell viewCellBlackBearOff = blackBearOffCell();

                // The two bear-off cells trade local positions on every turn, so turning back
                // restores the original layout.
                Vector3 pos1 = viewCellWhiteBearOff.transform.localPosition;
                Vector3 pos2 = viewCellBlackBearOff.transform.localPosition;

                viewCellWhiteBearOff.transform.localPosition = pos2;
                viewCellBlackBearOff.transform.localPosition = pos1;

                showRazmetka();

                // m_rotate records whether the board currently sits at 180 degrees.
                m_rotate = false;
            }

            // At most one of the two blocks runs per call: reaching the first block with m_rotate
            // true means the colour is not black, so this test then fails.
            if (m_model.isBlack() == true && m_rotate == false)
            {
                if (((LGMNardi)m_model.m_model).m_partiya != 0)
                {
                    rotateTo(180, 1, 3);
                }
                else
                {
                    rotateTo(180);
                }

                LGVNardiCell viewCellWhiteBearOff = whiteBearOffCell();
                LGVNardiCell viewCellBlackBearOff = blackBearOffCell();
                
                Vector3 pos1 = viewCellWhiteBearOff.transform.localPosition;
                Vector3 pos2 = viewCellBlackBearOff.transform.localPosition;

                viewCellWhiteBearOff.transform.localPosition = pos2;
                viewCellBlackBearOff.transform.localPosition = pos1;

                showRazmetka();

                m_rotate = true;
            }
        }

        // ==================================================
        // public - interface

        public LGVNardiCell whiteBearOffCell()
        {
            // Index 0 holds the white bear-off cell and 25 the black one; 26 and 27 are the bars.
            // These indexes require m_cells to hold at least 28 cells in model order.
            return (LGVNardiCell)m_cells[0];
        }

        public LGVNardiCell blackBearOffCell()
        {
            return (LGVNardiCell)m_cells[25];
        }

        public LGVNardiCell whiteBarCell()
        {
            return (LGVNardiCell)m_cells[26];
        }

        public LGVNardiCell blackBarCell()
        {
            return (LGVNardiCell)m_cells[27];
        }

    }
}
