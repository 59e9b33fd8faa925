/*
 * Renders one Nardi checker cell and turns touches on it into board actions. onCreate registers
 * seven states built from six skin objects and the cell label, onUpdate maps the bound model's
 * colour, active and select flags to a state, and onTouch reads the current state to choose
 * between stepping and dropping the path. hitTest and touchRect give active cells an enlarged
 * touch area, shifted at the cells with ids 1, 24, 12 and 13, and inactive cells a zero-size one.
 */
using UnityEngine;
using Res = SELSALIO.Common.LGResource;
using LGU = SELSALIO.Common.LGUtils;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Resource;
using SELSALIO.Common.Scene;
using SELSALIO.Common.Convention;
using SELSALIO.Common.XML;
using SELSALIO.Game.Common.Board;
using D = SELSALIO.Common.LGDispatcher;

namespace SELSALIO.Game.Nardi
{
    public class LGVNardiShashka : LGVShashka
    {
        public UILabel m_text = null;

        protected override void onCreate() 
        {
            m_name = "nardi_shashka";

            stateAdd("empty");

            stateAdd("white");
            stateAdd("white_active");            
            stateAdd("white_active_select");

            stateAdd("black");
            stateAdd("black_active");
            stateAdd("black_active_select");

            // Black pieces use the objects named FishkaRed, PlaceRed and SvetRed; an active state
            // adds the Place object and a selected one also the Svet object on top of the piece.
            skinFind("skin_white", "FishkaWhite");
            skinFind("skin_black", "FishkaRed");
            skinFind("skin_white_active", "PlaceWhite");
            skinFind("skin_black_active", "PlaceRed");
            skinFind("skin_white_select", "SvetWhite");
            skinFind("skin_black_select", "SvetRed");
            

            skinAdd("skin_white", "white");
            skinAdd("skin_white", "white_active");
            skinAdd("skin_white_active", "white_active");
            skinAdd("skin_white", "white_active_select");
            skinAdd("skin_white_select", "white_active_select");

            skinAdd("skin_black", "black");
            skinAdd("skin_black", "black_active");
            skinAdd("skin_black_active", "black_active");
            skinAdd("skin_black", "black_active_select");
            skinAdd("skin_black_select", "black_active_select");


            // Takes the first UILabel under this view as the cell text and starts it empty.
            m_text = find<UILabel>();
            m_text.text = string.Empty;

            stateChange("empty");
        }
                
        /// <summary>
        /// No model or an empty one shows empty; a piece selected but not active shows the plain
        /// colour state, because select counts only together with active.
        /// </summary>
        public override void onUpdate()
        {
            if(m_model != null)
            {
                if(m_model.isEmpty())
                {
                    stateChange("empty");
                }
                else if(m_model.isWhite())
                {
                    if(m_model.m_active && m_model.m_select)
                    {
                        stateChange("white_active_select");
                    }
                    else if(m_model.m_active)
                    {
                        stateChange("white_active");
                    }
                    else
                    {
                        stateChange("white");
                    }
                }
                else if(m_model.isBlack())
                {
                    if(m_model.m_active && m_model.m_select)
                    {
                        stateChange("black_active_select");
                    }
                    else if(m_model.m_active)
                    {
                        stateChange("black_active");
                    }
                    else
                    {
                        stateChange("black");
                    }
                }
            }
            else
            {
                stateChange("empty");
            }

        }

        /// <summary>
        /// Acts only on active cells and relies on the state last set by onUpdate: an unselected
        /// active piece asks the board to step the next piece from this cell id, a selected one
        /// drops the current path; both colours behave alike.
        /// </summary>
        protected override void onTouch()
        {

            if(!m_model.m_active)
            {
                return;
            }

            if(stateCurrent() == "white_active")
            {
                    m_model.m_board.stepNextShashka(m_model.m_id);
            }
            else if(stateCurrent() == "white_active_select")
            {
                m_model.m_board.dropPath();
            }

            else if(stateCurrent() == "black_active")
            {
                    m_model.m_board.stepNextShashka(m_model.m_id);
            }
            else if(stateCurrent() == "black_active_select")
            {
                m_model.m_board.dropPath();
            }


        }


        /// <summary>
        /// The label is hidden while a step is in progress and shown again when it ends.
        /// </summary>
        public override void onStepBegin()
        {
            m_text.alpha = 0.0f;
        }

        public override void onStepEnd()
        {
            m_text.alpha = 1.0f;
        }

        /// <summary>
        /// Maps the world point into local space, shifts it by the touch rect's xMin and yMin, and
        /// accepts it within plus or minus the rect's width and height. With an inactive model the
        /// rect is zero, so only the exact local origin passes.
        /// </summary>
        public override bool hitTest(Vector3 pos)
        {
            var widget = GetComponent<UIWidget>();

            if(widget == null)
            {
                return false;
            }

            var localPos = transform.worldToLocalMatrix.MultiplyPoint(pos);

            var touchRect = this.touchRect();

            var w = touchRect.width;
            var h = touchRect.height;


            localPos.x += touchRect.xMin;
            localPos.y += touchRect.yMin;


            if(localPos.x >= -w && localPos.x <= w && localPos.y >= -h && localPos.y <= h)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Widget sizes are halved with integer division, so a width of 101 gives 50. Unity's
        /// Rect.xMin setter keeps xMax fixed and changes width. For a 100 by 80 widget: height 40
        /// times 1.7 is 68, width 55, then xMin -5 makes width 60, so hitTest accepts local x from
        /// -55 to 65 and y from -68 to 68.
        /// </summary>
        Rect touchRect()
        {
            if(!m_model.m_active)
            {
                return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
            }

            var widget = GetComponent<UIWidget>();
            var rect = new Rect(0.0f, 0.0f, (float)(widget.width/2), (float)(widget.height/2));
            var origRect = new Rect(0.0f, 0.0f, (float)(widget.width/2), (float)(widget.height/2));
            rect.height = origRect.height * 1.7f;
            rect.width = origRect.width*1.1f;
            rect.xMin = origRect.width - rect.width;

            // In the same example, ids 1 and 24 get width 70 and then xMin 5 with width 60, moving
            // the x range to -65 to 55; ids 12 and 13 get xMin -15 with width 80, giving -65 to
            // 95.
            if(m_model.m_id == 1 || m_model.m_id == 24)
            {
                rect.width = origRect.width * 1.4f;
                rect.xMin += origRect.width * 0.2f;
            }
            else if(m_model.m_id == 12 || m_model.m_id == 13)
            {
                rect.width = origRect.width*1.4f;
                rect.xMin -= origRect.width * 0.2f;
            }

            return rect;
        }

    }
}
