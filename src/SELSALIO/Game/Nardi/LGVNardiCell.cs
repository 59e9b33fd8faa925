/*
 * Keeps a nardi board cell's chip views in step with its model on each update: it rebuilds the
 * chip list when ids differ, shows the stack count on the top chip, and sets a neutral or colored
 * highlight from the board's selected chip. shashkaRect spaces chips along the cell by the current
 * view count, and the same value places the highlight one cell width past the top chip. A touch on
 * an active highlighted cell moves the board's step to this cell and ends it. A touch on an
 * inactive cell drops the board's path. Hit testing uses a half-size rectangle, with the edge
 * points 1, 12, 13 and 24 widened.
 */
using UnityEngine;
using System.Collections;
using SELSALIO.Game.Back;
using SELSALIO.Game.Board;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Graphics;
using SELSALIO.Game.Common.Position;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Common.Convention;
using System.Reflection;

namespace SELSALIO.Game.Nardi
{
	public class LGVNardiCell:LGVBoardCell
	{
		public LGVNardiCell() : base()
		{
		}
		//CONSTRUCT
		protected UILabel m_text;
		//
		protected override void onCreate()
		{
			m_name="nardi_cell";
			// Each active state is tied to a found skin, so stateChange selects which highlight is
			// shown.
			stateAdd("none");
			stateAdd("active_white");
			stateAdd("active_black");
			skinFind("skin_active_white","XWhite");
			skinFind("skin_active_black","XRed");
			skinAdd( "skin_active_white","active_white");
			skinAdd( "skin_active_black","active_black");
			//
			m_text=find<UILabel>();
			m_text.text=string.Empty;
			//
			stateChange("none");
		}
		//TICK
		public override void onUpdate()
		{
			//MANAGE QUANTITY


			if(m_shashkas!=null&&m_model.m_shashkas!=null)
			{
				logMsg("<color=brown><b>"+MethodBase.GetCurrentMethod().Name+" "+GetType().ToString()+"</b></color> id = "+ m_model.m_id+" m_model.m_shashkas.Count = "+m_model.m_shashkas.Count+" m_shashkas.Count = "+m_shashkas.Count);
			}
			
			//CLEAR
			if(m_shashkas==null)
			{
				// Created lazily on the first update, because the destroy and compare steps below
				// iterate it.
				m_shashkas= new ArrayList();
			}

			if(m_model.m_shashkas==null||m_model.m_shashkas.Count==0)
			{
				//destroy all
				foreach(LGVNardiShashka shashka in m_shashkas)
				{
					shashka.destroy();
				}
				m_shashkas.Clear();
			}
			else
			{
				//RESET OR STAY
				bool equals=(m_model.m_shashkas.Count==m_shashkas.Count);

				if(equals==true)
				{
					// The ids are compared only when the counts match, since
					// equalsTwoShashkasArray indexes both lists up to the view count.
					equals=equalsTwoShashkasArray();
				}
				logMsg("<color=brown><b>"+MethodBase.GetCurrentMethod().Name+" "+GetType().ToString()+"</b></color> id = "+ m_model.m_id+" equals = "+equals);
				//reset all
				if(equals==false)
				{
					m_shashkas.Clear();
					// shashkaRect reads m_shashkas.Count, which grows as chips are added, so chip
					// i lands i spacing steps from the cell edge. For example, the third chip is
					// placed while the count is 3, at 2*shift.
					for(int i=0;i<m_model.m_shashkas.Count;i++)
					{
						LGMNardiShashka shashkaModel=m_model.m_shashkas[i] as LGMNardiShashka;
						LGVNardiShashka shashka=LGVShashka.shashka("game/nardi/LGVNardiShashka",m_owner) as LGVNardiShashka;
						shashka.m_model=shashkaModel;
						m_shashkas.Add(shashka);
						shashka.moveTo(x()+shashkaRect().x,y()+shashkaRect().y);
					}
				}
				//SYMBOL
				int quantity=m_model.m_shashkas.Count;
				// A stack of two or more shows its count on the top chip, in a color that
				// contrasts with the chip. From three on, the chip below has its label cleared,
				// because it may have been the labelled top before the stack grew.
				LGMNardiShashka topModel=m_model.shashka() as LGMNardiShashka;
				LGVNardiShashka topView=topModel.m_view as LGVNardiShashka;
				if(quantity>=2)
				{
					topView.m_text.text=quantity.ToString();
					//WHITE CHIPS SYMBOL FILTER
					if(topModel.isWhite())
					{
						topView.m_text.color=UnityEngine.Color.black;
					}
					else
					{
						topView.m_text.color=UnityEngine.Color.white;
					}
					if(m_model.m_board.m_view.m_rotate==true)
					{
						logMsg("!!!!!!!!!!ROTATE!!!!!!!!!!!!");
						topView.rotateTo(0f);
					}
					if(quantity>=3)
					{
						topModel=m_model.prevShashka() as LGMNardiShashka;
						topView=topModel.m_view as LGVNardiShashka;
						topView.m_text.text=string.Empty;
					}
				}
				else
				{
					topView.m_text.text=string.Empty;
				}
			}
			//
			//MANAGE STATE
			LGMNardiShashka modelShashka=m_model.m_board.m_shashka as LGMNardiShashka;
			// With no chip selected on the board, no cell is highlighted.
			if(modelShashka==null)
			{
				stateChange("none");
			}
			else
			{
				if(m_model.m_active==true)
				{
					
					if(modelShashka.isWhite())
					{
						stateChange("active_white");
					}
					else
					if(modelShashka.isBlack())
					{
						stateChange("active_black");
					}
					else
					{
						stateChange("none");
					}
					// v starts at the top chip's slot. For a filled cell it moves one widget width
					// further along the stacking direction: up for row 1, whose chips grow from
					// -h/2, and down for row 0. Bear-off cells swap the axes first, because their
					// chips stack along x.
					Vector3 v=shashkaRect();
					if(m_model.m_shashkas!=null&&m_model.m_shashkas.Count>0)
					{

						LGMNardiCell nardiModel=(m_model as LGMNardiCell);
						if(nardiModel.isBearOff()==true)
						{
							float modify=find<UIWidget>().width;

							float tmp=v.x;
							v.x=v.y;
							v.y=tmp;
							//TOP COLUMN OF BEAR OFF
							if(bearOffColumn()>0)
							{
								v.x-=modify;
							}
							else
							{
								v.y+=modify*((m_model.m_board.m_view.m_rotate==true)?-1:1);
							}
						}
						else
						{
							float modify=find<UIWidget>().width;
							if(row()!=0)
							{
								v.y+=modify;
							}
							else
							{
								v.y-=modify;
							}
						}
						
					}
					else
					{
						// On an empty cell the highlight stays at the first chip slot, and
						// bear-off cells still get the axis swap.
						LGMNardiCell nardiModel=(m_model as LGMNardiCell);
						if(nardiModel.isBearOff()==true)
						{
							logMsg("FIRST BEAR OFF");
							//
							float modify=0f;
							float tmp=v.x;
							v.x=v.y;
							v.y=tmp;
							//TOP COLUMN OF BEAR OFF
							if(bearOffColumn()>0)
							{
								v.x-=modify;
							}
							else
							{
								v.y+=modify*((m_model.m_board.m_view.m_rotate==true)?-1:1);
							}
						}
					}
					//
					
					if(modelShashka.isWhite())
					{
						fitSkin("skin_active_white",v);
					}
					else
					if(modelShashka.isBlack())
					{
						fitSkin("skin_active_black",v);
					}
				}
				else
				{
					stateChange("none");
				}
			}

		}

		/// <summary>
		/// Pairwise id match in order. This assumes both lists have the same length.
		/// </summary>
		bool equalsTwoShashkasArray()
		{
			for(int i=0;i<m_shashkas.Count;i++)
			{
				LGVShashka viewShashka=m_shashkas[i] as LGVShashka;
				LGMShashka modelShashka=m_model.m_shashkas[i] as LGMShashka;
				if(viewShashka.m_model.m_id!=modelShashka.m_id)
				{
					return false;
				}
			}
			return true;
		}

		public override void stateChange(string name)
		{
			// After the base change, the chips are brought to the front again and a reorder is
			// requested, so the skin is not drawn over them.
			base.stateChange(name);

			if(m_shashkas!=null&&m_shashkas.Count>0)
			{
				foreach(LGVNardiShashka shashka in m_shashkas)
				{
					shashka.bringToFront();
				}
				m_owner.setNeedReorder();
			}
		}

		protected override void onTouch()
		{

			// Touching an inactive cell cancels the current path instead of moving.
			if(m_model.m_active==false)
			{

				
				m_model.m_board.dropPath();
				return;
			}
			if(stateCurrent()=="active_white"||stateCurrent()=="active_black")
			{
			
				m_model.m_board.stepNextCell(m_model.m_id);
				m_model.m_board.stepEnd();
			}
		}
		/// <summary>
		/// Returns 1 for a bear-off cell of the color opposite the board's side, 0 for the other
		/// bear-off and for ordinary cells. shashkaRect and onUpdate mirror the layout when it is
		/// 1.
		/// </summary>
		int bearOffColumn()
		{
			LGMNardiCell thisCell=m_model as LGMNardiCell;
			if(thisCell.isBearOff()==false)
			{
				return 0;
			}
			if(thisCell.m_board.isWhite())
			{
				if(thisCell.isBlackBearOff())
				{
					return 1;
				}
				else
					return 0;
			}
			else
			{
				if(thisCell.isWhiteBearOff())
				{
					return 1;
				}
				else
					return 0;
			}
		}

		//CALC SHASHKA RECT!!!
		public override Vector3 shashkaRect()
		{
			Vector3 v=new Vector3();

			// The usable length is height minus width, and the spacing is (length - width)/14. For
			// example, height 500 and width 40 give length 460 and shift 30. Row 1 with three
			// chips puts the top one at -230 + 60 = -170.
			float heightBoard=find<UIWidget>().height;
			LGMNardiCell currCell=m_model as LGMNardiCell;

            //
            float widthCell=find<UIWidget>().width;
			
			//
			heightBoard-=widthCell;
			
			float shift=widthCell;
			shift=(heightBoard-widthCell)/14;

			
			//TOP ROW BOTTOM ROW
			float newX=v.x;
			float newY=v.y;

			if(currCell.isBearOff()==true)
			{

				// Short nardi with m_dave set leaves room for another cell width, so the shift is
				// (460 - 80)/14 ≈ 27.1 in the example.
				if((m_model.m_board.m_model as LGMNardi).isLong()==false&&(m_model.m_board.m_model.m_convention as LGMNardiConvention).m_dave==true)
				{
					shift=(heightBoard-2*widthCell)/14;
				}
				//OHTER SIDE
				newX=((currCell.isWhiteBearOff())?((m_model.m_board.m_view.m_rotate==true)?3:-1):1)*heightBoard/2;
				
				newX+=(m_shashkas.Count>1)?(m_shashkas.Count-1)*shift*((m_model.m_board.m_view.m_rotate==true)?-1:1):0;
				int column=bearOffColumn();
				if(column>0)
				{
					// Column 1 reflects the position across length/2, since v.x is 0 here.
					newX=2*v.x+heightBoard-newX;
				}
			}
			else
			{
				int currRow=row();
				//BOTTOM TOP SIDE
				if(currRow!=0)
				{
					newY=-heightBoard/2+((m_shashkas.Count>1)?(m_shashkas.Count-1)*shift:0);
				}
				else
				{
		            newY =heightBoard/2-((m_shashkas.Count>1)?(m_shashkas.Count-1)*shift:0);
				}
			}

			return new Vector3(newX,newY,0);
		}

		//ROW
		public int row()
		{
			// Cells with ids above half of (length-2), less 2 more in short nardi, are row 0. For
			// example, length 26 in long nardi gives 24, so ids 13 and up are row 0. The white and
			// black bars override this.
			int halfIndex=m_model.m_board.m_length-2;
			if((m_model.m_board.m_model as LGMNardi).isLong()==false)
			{
				halfIndex-=2;
			}
			int id=m_model.m_id;
			int side=1;
			if(id>halfIndex/2)
			{
				side=0;
			}
			if((m_model as LGMNardiCell).isWhiteBar()==true)
			{
				side=0;
			}
			if((m_model as LGMNardiCell).isBlackBar()==true)
			{
				side=1;
			}
						
			return side;
		}

		public override bool hitTest(Vector3 pos)
		{
			//
			UIWidget uiw = GetComponent<UIWidget>();
			if (uiw == null)
			{
				return false;
			}
			
			//
			Vector3 pos2 = transform.worldToLocalMatrix.MultiplyPoint(pos);
			Rect r = touchRect();
			float width = r.width;
			float height = r.height;
			
			//
			pos2.x += r.xMin;
			pos2.y += r.yMin;
			
			//
			if (pos2.x >= -width && pos2.x <= width && pos2.y >= -height && pos2.y <= height)
			{
				return true;
			}

			return false;
		}
		Rect touchRect()
		{
			UIWidget uiw = GetComponent<UIWidget>();
			Rect rect = new Rect(0f, 0f, (float)(uiw.width / 2), (float)(uiw.height / 2));
			Rect srcRect = new Rect(0f, 0f, (float)(uiw.width / 2), (float)(uiw.height / 2));
			//
			if((m_model as LGMNardiCell).isBearOff()==true)
			{
				return rect;
				
			}
			// Ordinary cells get 6% more height, and the four edge ids get 1.5 times the width.
			// The xMin offset shifts that window in opposite directions for ids 1 and 24 versus 12
			// and 13.
			rect.height=(srcRect.height*1.06f);
			//wrap borders on width
			if(m_model.m_id==1||m_model.m_id==24)
			{
			
				//left limit
				rect.width=srcRect.width*1.5f;
				rect.xMin+=(rect.width-srcRect.width)/2;
			}
			else if(m_model.m_id==12||m_model.m_id==13)
			{
				//left limit
				rect.width=srcRect.width*1.5f;
				rect.xMin-=(rect.width-srcRect.width)/2;
			}
			return rect;
		}
	}
}
