/*
 * View for setting up a nardi game. onCreate builds a fresh LGMNardiConvention tied to the
 * adapter, loads its defaults and mirrors them into labels and toggles. Each picker opened by a
 * touch handler is preselected from the model and calls back a change handler, which writes the
 * choice into the model and refreshes its label; toggle and password handlers write straight into
 * the model. Bets are held in the model at one hundred times the picker value, and times are held
 * in seconds and shown as minutes:seconds. onCreateTouch hands the finished model to the adapter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;

public class LGVNardidConvention : SELSALIO.Game.Nardi.Convention.LGVNardiConvention {
	//##############################################
	protected string m_betSelected   = "25";
	protected string m_timeSelected  = "Superblitz";
	protected string m_colorSelected = "1";

	protected LGVNardidConvention() {}

	protected override void onCreate() {
		m_model          = new SELSALIO.Game.Nardi.Convention.LGMNardiConvention();
		m_model.m_adapter = m_adapter;
		m_model.loadDefault();
		
		(m_adapter.window.m_navbar as LGVNavBarLobby).caption = this.localizable("nardi.nardid_convention_name");
		this.find<LGVObject>("GameName").find<UILabel>("Label").text   = this.localizable("game."+m_adapter.gameHandle());
		
		this.find<LGVObject>("Create").find<UILabel>().text = this.localizable("nardi.nardi_convention_create");	

		this.find<LGVObject>("PlaceCount").find<UILabel>("Label").text = m_model.m_placeCount.ToString();
		// Model bet and times are scaled for display: m_bet 2500 shows "25", and an m_timeTurn of
		// 100 seconds shows "1:40" (100/60 = 1, 100%60 = 40).
		this.find<LGVObject>("Bet").find<UILabel>("Label").text        = (m_model.m_bet/100).ToString();
		this.find<LGVObject>("TimeTurn").find<UILabel>("Label").text   = (m_model.m_timeTurn/60).ToString()+":"+(m_model.m_timeTurn%60).ToString("00");
		this.find<LGVObject>("TimeGame").find<UILabel>("Label").text   = (m_model.m_timeGame/60).ToString()+":"+(m_model.m_timeGame%60).ToString("00");


		this.find<LGVObject>("VyborCveta").find<UILabel>("Label").text    = ((m_model as SELSALIO.Game.Nardi.Convention.LGMNardiConvention).m_color==1?this.localizable("nardi.nardi_convention_color_white"):this.localizable("nardi.nardi_convention_color_black"));
		this.find<UILabel>("VyborCvetaLabel").text    = this.localizable("nardi.nardi_convention_color");
		this.find<LGVObject>("ChangeColor").find<UILabel>("ChangeColorLabel").text = this.localizable("nardi.nardi_convention_color_change");
		this.find<LGVObject>("ChangeMars").find<UILabel>("ChangeMarsLabel").text   = this.localizable("nardi.nardid_convention_mars");
		this.find<LGVToggle>("ChangeColor").check = (m_model as SELSALIO.Game.Nardi.Convention.LGMNardiConvention).m_colorChange;
		this.find<LGVToggle>("ChangeMars").check  = (m_model as SELSALIO.Game.Nardi.Convention.LGMNardiConvention).m_mars;


		this.find<LGVObject>("Private").find<UILabel>("PrivateLabel").text   = this.localizable("nardi.nardi_convention_private");
		this.find<LGVToggle>("Private").check = m_model.m_private;
		this.find<LGVObject>("Password").find<UILabel>().text   = this.localizable("nardi.nardi_convention_password");
		this.find<UIInput>("Password").enabled                = m_model.m_private;
		this.find<LGVObject>("Password").find<BoxCollider>().enabled = m_model.m_private;
		if(m_model.m_private)this.find<UIInput>("Password").value = m_model.m_password;
		
		// Adds a UIDragScrollView bound to the enclosing UIScrollView on each BoxCollider found,
		// so a drag that starts on a control still scrolls the containing list.
		BoxCollider[] dragAreas = finds<BoxCollider>();

		var parentScrollview = this.GetComponentInParent<UIScrollView>();

		foreach(var dragArea in dragAreas)
		{
			var dragScrollView = dragArea.gameObject.AddComponent<UIDragScrollView>();
			dragScrollView.scrollView = parentScrollview;
		}
	}
	public void onBetChange(string value,string key) {
		this.find<LGVObject>("Bet").find<UILabel>("Label").text = value;
		m_betSelected = key;
		// Key "500" gives an m_bet and m_chipPrice of 50000. Create is enabled only if the stake
		// fits the session balance, counting the bet twice when mars is on: 50000 with mars needs
		// a balance of at least 100000.
		m_model.m_bet=SELSALIO.Common.LGCommon.stringToInt(key)*100;
		m_model.m_chipPrice = m_model.m_bet;
		if( ( m_model.m_bet + ( ( ((SELSALIO.Game.Nardi.Convention.LGMNardiConvention)m_model).m_mars )?(m_model.m_bet):0 )) > SELSALIO.Common.LGApplication.app().session().balance() )
			this.find<UIButton>("Create").isEnabled = false;
		else
			this.find<UIButton>("Create").isEnabled = true;
	}
	/// <summary>
	/// Dictionary keys must be unique, so adding a duplicate key to this list would throw
	/// ArgumentException.
	/// </summary>
	public void onBetTouch() {
		var strings = new Dictionary<string,string>();
		strings.Add("25","25");
		strings.Add("100","100");
		strings.Add("200","200");
		strings.Add("500","500");
		strings.Add("1000","1000");
		strings.Add("5000","5000");
		strings.Add("25000","25000");
		strings.Add("100000","100000");
		strings.Add("250000","250000");
		strings.Add("500000","500000");
		var picker      = SELSALIO.Common.LGCommon.StringPickerShow("Picker/LGVPicker",strings,onBetChange) as LGVSinglePicker;
		m_betSelected   = (m_model.m_bet/100).ToString();
		picker.selectedItem = m_betSelected;
		
	}
	public void onTimeChange(string value,string key) {
		m_timeSelected = key;
		// Each preset sets both limits at once: Normal gives 100 s per turn and 300 s per game,
		// Blitz 60 and 180, and Superblitz 20 and 60. An unknown key leaves the model times
		// unchanged but is still stored.
		if(key=="Normal") {
			m_model.m_timeTurn=100;
			m_model.m_timeGame= 300;
		} else if(key=="Blitz")	{
			m_model.m_timeTurn= 60;
			m_model.m_timeGame= 180;
		} else if(key=="Superblitz") {
			m_model.m_timeTurn= 20;
			m_model.m_timeGame=  60;
		}
		
		this.find<LGVObject>("TimeTurn").find<UILabel>("Label").text = (m_model.m_timeTurn/60).ToString()+":"+(m_model.m_timeTurn%60).ToString("00");
		this.find<LGVObject>("TimeGame").find<UILabel>("Label").text = (m_model.m_timeGame/60).ToString()+":"+(m_model.m_timeGame%60).ToString("00");
	}
	public void onTimeTurnTouch() {
		var strings = new Dictionary<string,string>();
		strings.Add("Normal","Normal");
		strings.Add("Blitz","Blitz");
		strings.Add("Superblitz","Superblitz");
		var picker      = SELSALIO.Common.LGCommon.StringPickerShow("Picker/LGVPicker",strings,onTimeChange) as LGVSinglePicker;
		// The preselected preset is derived from m_timeTurn alone; a value matching none of 100,
		// 60 or 20 keeps the previous m_timeSelected.
		if(m_model.m_timeTurn==100) {
			m_timeSelected = "Normal";
		} else if(m_model.m_timeTurn==60) {
			m_timeSelected = "Blitz";
		} else if(m_model.m_timeTurn==20) {
			m_timeSelected = "Superblitz";
		}
		picker.selectedItem = m_timeSelected;
		
	}
	public void onTimeGameTouch() {
		var strings = new Dictionary<string,string>();
		strings.Add("Normal","Normal");
		strings.Add("Blitz","Blitz");
		strings.Add("Superblitz","Superblitz");
		// The game-time picker shares onTimeChange and the same preset list, so choosing here also
		// changes the turn time.
		var picker      = SELSALIO.Common.LGCommon.StringPickerShow("Picker/LGVPicker",strings,onTimeChange) as LGVSinglePicker;
		if(m_model.m_timeTurn==100) {
			m_timeSelected = "Normal";
		} else if(m_model.m_timeTurn==60) {
			m_timeSelected = "Blitz";
		} else if(m_model.m_timeTurn==20) {
			m_timeSelected = "Superblitz";
		}
		picker.selectedItem = m_timeSelected;
		
	}
	public void onVyborCvetaChange(string value,string key) {
		this.find<LGVObject>("VyborCveta").find<UILabel>("Label").text = value;
		m_colorSelected = key;
		(m_model as SELSALIO.Game.Nardi.Convention.LGMNardiConvention).m_color=SELSALIO.Common.LGCommon.stringToInt(key);
	}
	public void onVyborCvetaTouch() {
		var strings = new Dictionary<string,string>();
		// Key "1" is white and "2" is black, matching the check in onCreate where an m_color of 1
		// shows white and any other value shows black.
		strings.Add("1",this.localizable("nardi.nardi_convention_color_white"));
		strings.Add("2",this.localizable("nardi.nardi_convention_color_black"));
		var picker      = SELSALIO.Common.LGCommon.StringPickerShow("Picker/LGVPicker",strings,onVyborCvetaChange) as LGVSinglePicker;
		m_colorSelected = (m_model as SELSALIO.Game.Nardi.Convention.LGMNardiConvention).m_color.ToString();
		picker.selectedItem = m_colorSelected;
	}
	public void onChangeColorChange() {
		// Does nothing until onCreate has assigned m_model.
		if(m_model==null)return;
		(m_model as SELSALIO.Game.Nardi.Convention.LGMNardiConvention).m_colorChange = this.find<LGVToggle>("ChangeColor").check;
	}
	public void onChangeMarsChange() {
		if(m_model==null)return;
		(m_model as SELSALIO.Game.Nardi.Convention.LGMNardiConvention).m_mars = this.find<LGVToggle>("ChangeMars").check;
	}
	public void onPrivateChange()  {
		if(m_model==null)return;
		m_model.m_private = this.find<LGVToggle>("Private").check;
		// The password field is editable only while the game is private, and making the game
		// public also clears the field. m_model.m_password, however, is rewritten only by the
		// password handlers.
		this.find<UIInput>("Password").enabled                = m_model.m_private;
		this.find<LGVObject>("Password").find<BoxCollider>().enabled = m_model.m_private;
		if(!m_model.m_private)this.find<UIInput>("Password").value = "";
	}
	public void onPasswordChange() {
		m_model.m_password = this.find<UIInput>("Password").value;
	}
	public void onPasswordBegin() {}
	public void onPasswordEnd() {
		m_model.m_password = this.find<UIInput>("Password").value;
	}
	/// <summary>
	/// Passes the whole model, with every setting chosen on this view, to the adapter to apply.
	/// </summary>
	public void onCreateTouch() {
		m_adapter.gameApplyConvention(m_model);
	}
}
