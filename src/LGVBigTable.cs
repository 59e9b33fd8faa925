/*
 * Displays one game table as a prefab view that is in one of three states: empty, destroyed, or a
 * seat layout with bet, time, info labels and play/watch buttons. table() creates the view under a
 * parent and stores the navigation scene. onStart looks up the child objects by name and applies
 * any state set earlier. setTableModel then fills the labels, turns on the layout for the table's
 * seat count, rebuilds every seat through resetUserView and picks which buttons are visible. The
 * button handlers set m_wantToWatch on the model and hand the table to the scene.
 */
using System.Reflection;
using UnityEngine;
using com.elrinex.lib;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Services;
using SELSALIO.Models;
using SELSALIO.Views.UI;

public class LGVBigTable : LGVObject
{
	/// <summary>
	/// The three visual states are mutually exclusive; setTableType shows the child object for the
	/// chosen state and hides the other two.
	/// </summary>
	public enum tableType
	{
		Empty,
		Destroyed,
		Places
	};
	
	/// <summary>
	/// Holds the last state assigned through table_type, so onStart can apply it if it was set
	/// before the child objects were found.
	/// </summary>
	protected LGVBigTable.tableType m_table_type;
	
	protected LGVObject m_empty;
	protected LGVObject m_destroyed;
	protected LGVObject m_places;

	/// <summary>
	/// The model currently shown; it is null while the state is Empty.
	/// </summary>
	public LGMTable m_table;

	protected UILabel m_betLabel;
	protected UILabel m_timeLabel;
	protected UILabel m_infoL;
	protected UILabel m_infoM;
	protected UILabel m_infoR;

	protected UISprite m_buttonPlay;
	protected UISprite m_buttonPlayPass;
	protected UISprite m_buttonPlayLock;
	protected UISprite m_buttonWatch;
	protected UISprite m_buttonWatchPass;
	protected UISprite m_buttonWatchLock;

	/// <summary>
	/// Receives the play and watch navigation calls; only table() sets it.
	/// </summary>
	ILGNavbarSegue m_scene;

	/// <summary>
	/// Loads the prefab named LGVBigTable, adds it as a child of parent and stretches its widget to
	/// the parent's width and height. The prefab must carry both an LGVBigTable and a UIWidget
	/// component.
	/// </summary>
	public static LGVBigTable table(UIWidget parent, ILGNavbarSegue scene)
	{
		GameObject go = Resources.Load(LGApplication.getPathToPrefab("LGVBigTable")) as GameObject;
		GameObject result = NGUITools.AddChild(parent.gameObject, go);
		LGVBigTable controll = result.GetComponent<LGVBigTable>();
		controll.m_scene = scene;

		UIWidget widget = result.GetComponent<UIWidget>();
		widget.width = parent.width;
		widget.height = parent.height;
		
		return controll;
	}

	/// <summary>
	/// Maps seat index nom at a table with placeCount seats to the corner suffix of the seat
	/// prefab. Later indexes take later corners in the order TL, TR, BR, BL, except that 2 and 3
	/// seats skip TR. Example: placeCount 5, nom 2 gives "TR". Any count or index not listed, such
	/// as 1 seat or more than 10, falls through to "TL".
	/// </summary>
	protected string getPlaceNameEnd(int placeCount, int nom)
	{
		switch (placeCount) {
		case 2: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "BR";
				}
			} break;
		case 3: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "BR";
				case 2: return "BL";
				}
			} break;
		case 4: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "TR"; 
				case 2: return "BR"; 
				case 3: return "BL";
				}
			} break;
		case 5: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "TL"; 
				case 2: return "TR"; 
				case 3: return "BR"; 
				case 4: return "BL";
				}
			} break;
		case 6: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "TL"; 
				case 2: return "TR"; 
				case 3: return "BR";
				case 4: return "BR";
				case 5: return "BL";
				}
			} break;
		case 7: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "TL"; 
				case 2: return "TR"; 
				case 3: return "TR"; 
				case 4: return "BR"; 
				case 5: return "BR"; 
				case 6: return "BL";
				}
			} break;
		case 8: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "TL"; 
				case 2: return "TR"; 
				case 3: return "TR"; 
				case 4: return "BR"; 
				case 5: return "BR";
				case 6: return "BL";
				case 7: return "BL";
				}
			} break;
		case 9: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "TL"; 
				case 2: return "TL"; 
				case 3: return "TR"; 
				case 4: return "TR"; 
				case 5: return "BR"; 
				case 6: return "BR"; 
				case 7: return "BL"; 
				case 8: return "BL";
				}
			} break;
		case 10: {
				switch (nom) {
				case 0: return "TL"; 
				case 1: return "TL"; 
				case 2: return "TL"; 
				case 3: return "TR"; 
				case 4: return "TR"; 
				case 5: return "BR"; 
				case 6: return "BR"; 
				case 7: return "BR"; 
				case 8: return "BL"; 
				case 9: return "BL";
				}
			} break;
		}
		return "TL"; 
	}

	/// <summary>
	/// Loads "User/LGVUserInTable" plus the suffix (for example "User/LGVUserInTableBR"), adds it
	/// under the seat widget and sizes it to that widget.
	/// </summary>
	protected LGVUser addUserView(UIWidget parent, string placeNameEnd)
	{
		GameObject go = Resources.Load(LGApplication.getPathToPrefab("User/LGVUserInTable" + placeNameEnd)) as GameObject;
		GameObject result = NGUITools.AddChild(parent.gameObject, go);
		LGVUser controll = result.GetComponent<LGVUser>();
		UIWidget widget = result.GetComponent<UIWidget>();
		widget.width = parent.width;
		widget.height = parent.height;
		return controll;
	}

	/// <summary>
	/// Returns 1 for an open public seat and 2 for a private, password-protected one. It returns 3
	/// (locked) when no place is free or the bet is above the session balance. Example: bet 500
	/// with balance 300 gives 3, whether or not the table is private. setTableModel uses the same
	/// test for the large play buttons.
	/// </summary>
	protected int placeButtonType()
	{
		long balance = LGApplication.app().session().balance();
		if (!m_table.m_private)
		{
            if (m_table.m_placeFree == 0 || m_table.m_bet > balance)
                return 3;
            else
                return 1;
		}
		else
		{
            if (m_table.m_placeFree == 0 || m_table.m_bet > balance)
                return 3;
            else
                return 2;
		}
	}

	/// <summary>
	/// Type 3 uses the same closed sprite as buttonSpritePresed does, so a locked seat looks the
	/// same when pressed. Any unknown type gets "noimg".
	/// </summary>
	protected string buttonSpriteNormal(int type)
	{
		switch (type)
		{
		case 1: return "main_table_place_up";
		case 2: return "main_table_place_yellow_up";
		case 3: return "main_table_place_close";
		default: return "noimg";
		}
	}
	
	protected string buttonSpritePresed(int type)
	{
		switch (type)
		{
		case 1: return "main_table_place_down";
		case 2: return "main_table_place_yellow_down";
		case 3: return "main_table_place_close";
		default: return "noimg";
		}
	}

    /// <summary>
    /// Finds the seat object by layout and 1-based index; for example placeCount 4 with nom 0 looks
    /// up "Place 4" and then "Place1". Removing the old LGVUser first means a repeated
    /// setTableModel replaces the seat view instead of stacking a second one on top.
    /// </summary>
    protected void resetUserView(int placeCount, int nom)
	{
        LGVObject place = m_places.find<LGVObject>("Place " + placeCount).find<LGVObject>("Place" + (nom + 1));

		LGVObject userView = place.find<LGVUser>();
		if (userView != null) {
			place.removeChild(userView);
		}
		
        LGVUser user = addUserView(place.GetComponent<UIWidget>(), getPlaceNameEnd(placeCount, nom));
        user.setSubviewHeight(place.GetComponent<UIWidget>().depth);

        // An occupied seat shows its user, and the avatar button opens the user info scene. An
        // empty seat gets button sprites and a handler from placeButtonType; a locked seat is
        // wired to onTablePlayLock, which only logs.
        if (m_table.m_places[nom].m_user != null)
        {
            user.setUser(m_table.m_places[nom].m_user, false);
            user.m_gameId = m_table.gameId();

            user.setAvatarButtonSprites("noimg", "noimg", "noimg", "noimg");
            user.turnOnButton(true);
            user.setAvatarButtonDelegateUser(onUserInfo);
        }
        else
        {
            user.reset();

			int type = placeButtonType();
            user.setAvatarButtonSprites(buttonSpriteNormal(type), buttonSpriteNormal(type), buttonSpritePresed(type), buttonSpriteNormal(type));
            user.turnOnButton(true);

            switch (type)
			{
            case 1: user.setAvatarButtonDelegate(onTablePlay); break;
            case 2: user.setAvatarButtonDelegate(onTablePlayPass); break;
            case 3: user.setAvatarButtonDelegate(onTablePlayLock); break;
            default: user.setAvatarButtonDelegate(null); break;
            }
        }
	}

	private void onUserInfo(LGMUser user)
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserInfo", user);
	}

	/// <summary>
	/// A null model switches to Empty and stops. Otherwise the state becomes Places and any seat
	/// chosen earlier is cleared to -1. A seat count of 0 or above 10 returns right after the
	/// switch, which leaves the labels, layouts and buttons as they were. Every non-null path reads
	/// the fields that onStart looks up, so onStart must already have run.
	/// </summary>
	public void setTableModel(LGMTable table)
	{
		m_table = table;
		if (table == null)
		{
			table_type = tableType.Empty;
			return;
		}
		
		table_type = tableType.Places;

		m_table.m_wantToPlayOnPlace = -1;

        int placeCount = m_table.m_places.Count;
        int maxPlaceCount = 10;

        if (placeCount == 0 || placeCount > maxPlaceCount)
            return;

        // The label shows m_bet divided by 100.
        m_betLabel.text = LGCommon.moneyFormatted(m_table.m_bet / 100);

        // Shows the game time, or the turn time when the game time is 0.
        int tableTime = m_table.m_gameTime;
        if (tableTime == 0)
            tableTime = m_table.m_turnTime;

        m_timeLabel.text = LGCommon.timeFormatted(tableTime);

        // With two entries, they fill the left and right labels. With one entry, it goes in the
        // middle. Any other length clears all three labels.
        if (m_table.m_expandCustoms2.Length == 2)
        {
            m_infoL.text = m_table.m_expandCustoms2[0];
            m_infoM.text = string.Empty;
            m_infoR.text = m_table.m_expandCustoms2[1];
        }
        else if (m_table.m_expandCustoms2.Length == 1)
        {
            m_infoL.text = string.Empty;
            m_infoM.text = m_table.m_expandCustoms2[0];
            m_infoR.text = string.Empty;
        }
        else
        {
            m_infoL.text = string.Empty;
            m_infoM.text = string.Empty;
            m_infoR.text = string.Empty;
        }

        // Layouts 2 to 10 are all hidden before the matching one is turned on, so a layout left
        // from a table with a different seat count does not stay visible.
        m_places.find<LGVObject>("Place 2").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 3").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 4").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 5").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 6").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 7").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 8").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 9").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 10").gameObject.SetActive(false);

        m_places.find<LGVObject>("Place " + placeCount).gameObject.SetActive(true);

        // Rebuilds each seat index from 0 to placeCount - 1 with the layout of the same count.
        if (placeCount == 2)
        {
            resetUserView(2, 0);
            resetUserView(2, 1);
        }
        else if (placeCount == 3)
        {
            resetUserView(3, 0);
            resetUserView(3, 1);
            resetUserView(3, 2);
        }
        else if (placeCount == 4)
        {
            resetUserView(4, 0);
            resetUserView(4, 1);
            resetUserView(4, 2);
            resetUserView(4, 3);
        }
        else if (placeCount == 5)
        {
            resetUserView(5, 0);
            resetUserView(5, 1);
            resetUserView(5, 2);
            resetUserView(5, 3);
            resetUserView(5, 4);
        }
        else if (placeCount == 6)
        {
            resetUserView(6, 0);
            resetUserView(6, 1);
            resetUserView(6, 2);
            resetUserView(6, 3);
            resetUserView(6, 4);
            resetUserView(6, 5);
        }
        else if (placeCount == 7)
        {
            resetUserView(7, 0);
            resetUserView(7, 1);
            resetUserView(7, 2);
            resetUserView(7, 3);
            resetUserView(7, 4);
            resetUserView(7, 5);
            resetUserView(7, 6);
        }
        else if (placeCount == 8)
        {
            resetUserView(8, 0);
            resetUserView(8, 1);
            resetUserView(8, 2);
            resetUserView(8, 3);
            resetUserView(8, 4);
            resetUserView(8, 5);
            resetUserView(8, 6);
            resetUserView(8, 7);
        }
        else if (placeCount == 9)
        {
            resetUserView(9, 0);
            resetUserView(9, 1);
            resetUserView(9, 2);
            resetUserView(9, 3);
            resetUserView(9, 4);
            resetUserView(9, 5);
            resetUserView(9, 6);
            resetUserView(9, 7);
            resetUserView(9, 8);
        }
        else if (placeCount == 10)
        {
            resetUserView(10, 0);
            resetUserView(10, 1);
            resetUserView(10, 2);
            resetUserView(10, 3);
            resetUserView(10, 4);
            resetUserView(10, 5);
            resetUserView(10, 6);
            resetUserView(10, 7);
            resetUserView(10, 8);
            resetUserView(10, 9);
        }


        // All six buttons are hidden first. A public table then shows Play, or PlayLock when it is
        // full or the bet cannot be covered; a private table shows PlayPassword or PlayLock in the
        // same way. The watch button appears when m_observe is true, and WatchLock otherwise.
        // Example: a public table with 2 free places, an affordable bet and m_observe false shows
        // Play and WatchLock.
        m_buttonPlay.gameObject.SetActive(false);
        m_buttonPlayPass.gameObject.SetActive(false);
        m_buttonPlayLock.gameObject.SetActive(false);
        m_buttonWatch.gameObject.SetActive(false);
        m_buttonWatchPass.gameObject.SetActive(false);
        m_buttonWatchLock.gameObject.SetActive(false);

        long balance = LGApplication.app().session().balance();
        
        if (!m_table.m_private)
        {
            m_buttonPlay.gameObject.SetActive(true);
            if (m_table.m_placeFree == 0 || m_table.m_bet > balance)
            {
                m_buttonPlay.gameObject.SetActive(false);
                m_buttonPlayLock.gameObject.SetActive(true);
            }

            m_buttonWatch.gameObject.SetActive(m_table.m_observe);
            m_buttonWatchLock.gameObject.SetActive(!m_table.m_observe);
        }
        else
        {
            m_buttonPlayPass.gameObject.SetActive(true);
            if (m_table.m_placeFree == 0 || m_table.m_bet > balance)
            {
                m_buttonPlayPass.gameObject.SetActive(false);
                m_buttonPlayLock.gameObject.SetActive(true);
            }

            m_buttonWatchPass.gameObject.SetActive(m_table.m_observe);
            m_buttonWatchLock.gameObject.SetActive(!m_table.m_observe);
        }
	}

	/// <summary>
	/// Each child is checked before use, so the method can run before onStart has found the
	/// children; onStart then calls it again with the stored state.
	/// </summary>
	protected void setTableType(LGVBigTable.tableType t)
	{
		if (t == tableType.Destroyed)
		{
			if (m_destroyed)
			{
				m_destroyed.unHide();
			}
			if (m_places)
			{
				m_places.hide();
			}
			if (m_empty)
			{
				m_empty.hide();
			}
		}
		else if (t == tableType.Places)
		{
			if (m_destroyed)
			{
				m_destroyed.hide();
			}
			if (m_places)
			{
				m_places.unHide();
			}
			if (m_empty)
			{
				m_empty.hide();
			}
		}
		else
		{
			if (m_destroyed)
			{
				m_destroyed.hide();
			}
			if (m_places)
			{
				m_places.hide();
			}
			if (m_empty)
			{
				m_empty.unHide();
			}
		}	
	}

	/// <summary>
	/// Write-only property: it stores the state and applies it right away.
	/// </summary>
	public LGVBigTable.tableType table_type
	{ 
		set 
		{
			m_table_type = value;
			setTableType(m_table_type);
		} 
	}

	/// <summary>
	/// Clears m_wantToWatch before open so the scene opens the table for playing. It relies on
	/// m_scene from table() and m_table from setTableModel.
	/// </summary>
	public void onTablePlay()
	{
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name +
            " " + GetType().ToString() + 
            "</b></color> m_table.m_id = " + m_table.m_id);

        m_scene.updateLocationPlay();
        m_table.m_wantToWatch = false;
        m_scene.open(m_table);
	}

	public void onTablePlayPass()
	{
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name +
            " " + GetType().ToString() +
            "</b></color> m_table.m_id = " + m_table.m_id);

        m_scene.updateLocationPlayPass();
        m_table.m_wantToWatch = false;
        m_scene.open(m_table);
	}

	/// <summary>
	/// Locked play only logs; it does no navigation.
	/// </summary>
	public void onTablePlayLock()
	{
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name +
            " " + GetType().ToString() +
            "</b></color> m_table.m_id = " + m_table.m_id);
	}

	/// <summary>
	/// Sets m_wantToWatch before open so the scene opens the table for watching.
	/// </summary>
	public void onTableWatch()
	{
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name +
            " " + GetType().ToString() +
            "</b></color> m_table.m_id = " + m_table.m_id);

        m_scene.updateLocationWatch();
        m_table.m_wantToWatch = true;
        m_scene.open(m_table);
	}

	public void onTableWatchPass()
	{
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name +
            " " + GetType().ToString() +
            "</b></color> m_table.m_id = " + m_table.m_id);

        m_scene.updateLocationWatchPass();
        m_table.m_wantToWatch = true;
        m_scene.open(m_table);
	}

	/// <summary>
	/// Locked watch only logs, like onTablePlayLock.
	/// </summary>
	public void onTableWatchLock()
	{
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name +
            " " + GetType().ToString() +
            "</b></color> m_table.m_id = " + m_table.m_id);
	}

	/// <summary>
	/// The prefab must contain children named Destroyed, Empty and Places, and Places must hold the
	/// named labels and buttons. The last step applies any state set before this method ran.
	/// </summary>
	public override void onStart()
	{
		base.onStart();

		m_destroyed = find<LGVObject>("Destroyed");
		m_empty = find<LGVObject>("Empty");
		m_places = find<LGVObject>("Places");

		m_betLabel  = m_places.find<UILabel>("Bet");
		m_timeLabel = m_places.find<UILabel>("Time");
		m_infoL = m_places.find<UILabel>("InfoLeft");
		m_infoM = m_places.find<UILabel>("InfoMiddle");
		m_infoR = m_places.find<UILabel>("InfoRight");
		m_buttonPlay = m_places.find<UISprite>("Play");
		m_buttonPlayPass = m_places.find<UISprite>("PlayPassword");
		m_buttonPlayLock = m_places.find<UISprite>("PlayLock");
		m_buttonWatch = m_places.find<UISprite>("Watch");
		m_buttonWatchPass = m_places.find<UISprite>("WatchPassword");
		m_buttonWatchLock = m_places.find<UISprite>("WatchLock");

		setTableType(m_table_type);
	}
}
