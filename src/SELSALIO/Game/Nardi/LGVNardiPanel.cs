/*
 * Displays the Nardi side panel that shows which colour sits on the left, with an optional
 * highlight over the left or right piece. A static factory instantiates the prefab under a game
 * view and places it at a named template widget; assigning m_model then links model and view and
 * builds the states, while clearing it destroys the view. update maps the model's m_colorLeft and
 * selection flags to one of seven named states, each listing which child skins are visible.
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
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi
{
	public class LGVNardiPanel : Common.LGVGameObject
	{
		private LGMNardiPanel _m_model = null;
		private Common.LGVGame m_owner;

		/// <summary>
		/// Assigning the same model is ignored; going from a model to null removes the view from
		/// its owner; any non-null model gets a back reference to this view and triggers create,
		/// which also applies the model's current state.
		/// </summary>
		public LGMNardiPanel m_model 
		{
			get 
			{
				return _m_model;
			}
			set 
			{
				if (_m_model == value)
				{
					return;
				}
				
				LGMNardiPanel oldValue = _m_model;
				_m_model = value;
				
				if (oldValue != null && _m_model == null)
				{
					this.destroy();
				}
				if (_m_model != null)
				{
					_m_model.m_view = this;
					this.create();
				}
			}
		}

		/// <summary>
		/// Loads the prefab by its application path and adds it under parent; the prefab must carry
		/// an LGVNardiPanel component, since a null result fails on the next line. The panel takes
		/// the local position of the parent's widget named templateName.
		/// </summary>
		public static LGVNardiPanel panel(string prefabName, Common.LGVGame parent, string templateName)
		{
			var prefab = Resources.Load(LGApplication.getPathToPrefab(prefabName));
			var v = parent.addSubview(prefab);
			var nardiPanel = v.GetComponent<LGVNardiPanel>();
            nardiPanel.transform.localPosition = parent.find<UIWidget> (templateName).transform.localPosition;
            
            nardiPanel.m_owner = parent;

 			return nardiPanel;
		}
        
		/// <summary>
		/// Registers states and skins and then applies the model, so m_model must already be set,
		/// as the setter ensures.
		/// </summary>
		public void create()
		{
            m_name = "nardi_panel";

            stateAdd("none");

            stateAdd("left_white");
            stateAdd("left_white_select_left");
            stateAdd("left_white_select_right");

            stateAdd("left_black");
            stateAdd("left_black_select_left");
            stateAdd("left_black_select_right");

            // Each skin key is bound to a child object; left and right pieces and their highlights
            // are separate objects.
            skinFind("skin_shashka_white_left", "FishkaWhiteLeft");   
            skinFind("skin_shashka_white_right", "FishkaWhiteRight");              
            skinFind("skin_shashka_black_left", "FishkaBlackLeft");
            skinFind("skin_shashka_black_right", "FishkaBlackRight");
            skinFind("skin_shashka_white_select_left", "SvetWhiteLeft");            
            skinFind("skin_shashka_white_select_right", "SvetWhiteRight");           
            skinFind("skin_shashka_black_select_left", "SvetBlackLeft");
            skinFind("skin_shashka_black_select_right", "SvetBlackRight");

            // Each state shows the left colour's piece on the left and the other colour on the
            // right, plus, for select states, a highlight over one side; left_white_select_right,
            // for example, adds the black piece's right highlight.
            skinAdd("skin_shashka_white_left", "left_white");
            skinAdd("skin_shashka_black_right", "left_white");

            skinAdd("skin_shashka_white_left", "left_white_select_left");
            skinAdd("skin_shashka_black_right", "left_white_select_left");
            skinAdd("skin_shashka_white_select_left", "left_white_select_left");

            skinAdd("skin_shashka_white_left", "left_white_select_right");
            skinAdd("skin_shashka_black_right", "left_white_select_right");
            skinAdd("skin_shashka_black_select_right", "left_white_select_right");

            skinAdd("skin_shashka_black_left", "left_black");
            skinAdd("skin_shashka_white_right", "left_black");

            skinAdd("skin_shashka_black_left", "left_black_select_left");
            skinAdd("skin_shashka_white_right", "left_black_select_left");
            skinAdd("skin_shashka_black_select_left", "left_black_select_left");

            skinAdd("skin_shashka_black_left", "left_black_select_right");
            skinAdd("skin_shashka_white_right", "left_black_select_right");
            skinAdd("skin_shashka_white_select_right", "left_black_select_right");




            update();
        }

        /// <summary>
        /// Leaves m_owner null, so it must run at most once for a given owner.
        /// </summary>
        public void destroy()
        {
            m_owner.removeChild(this);

            m_owner = null;
        }

        /// <summary>
        /// Colour 1 selects the white-on-left states and 2 the black-on-left ones; any other value
        /// shows none. A left selection wins when both selection flags are set.
        /// </summary>
        public void update()
        {
            if(m_model.m_colorLeft == 1)
            {
                if(m_model.m_selectLeft)
                {
                    stateChange("left_white_select_left");
                }
                else if(m_model.m_selectRight)
                {
                    stateChange("left_white_select_right");
                }
                else
                {
                    stateChange("left_white");
                }
            }
            else if(m_model.m_colorLeft == 2)
            {
                if(m_model.m_selectLeft)
                {
                    stateChange("left_black_select_left");
                }
                else if(m_model.m_selectRight)
                {
                    stateChange("left_black_select_right");
                }
                else
                {
                    stateChange("left_black");
                }
            }
            else
            {
                stateChange("none");
            }
		}
    }
}
