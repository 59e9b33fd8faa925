/*
 * Shows a user's relation as one of six sprites, with the ignored flag overriding the relation.
 * Two factories instantiate a prefab under a placeholder widget and size it to match. State set
 * before onStart is stored and reapplied once the sprites are found.
 */
using UnityEngine;
using LG;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Net;
using SELSALIO.Common.Events;

public class LGVUserRelation : LGVObject
{
	protected UISprite m_relationNobody;
	protected UISprite m_relationSelf;
	protected UISprite m_relationFriend;
	protected UISprite m_relationNeutral;
	protected UISprite m_relationEnemy;
	protected UISprite m_relationIgnore;
	protected bool m_ignore;
	protected int m_relation = -1;

	protected LGVUserRelation()
	{

	}

	static public LGVUserRelation attachToObject(UIWidget widg) {
		return widg.gameObject.AddComponent<LGVUserRelation>();
	}
	
	/// <summary>
	/// Loads the RelationImg prefab, adds it as a child of parent and stretches its UIWidget to
	/// parent's width and height; the prefab root must carry both LGVUserRelation and UIWidget.
	/// </summary>
	public static LGVUserRelation RelationImg(UIWidget parent)
	{
		Object relationImgWindget = Resources.Load( LGApplication.getPathToPrefab("User/LGVRelationImg") );
		GameObject go = NGUITools.AddChild(parent.gameObject , relationImgWindget  as GameObject  );
		
		LGVUserRelation __relation = go.GetComponent<LGVUserRelation>();
		
		UIWidget __widget = go.GetComponent<UIWidget>();
		__widget.width = parent.width;
		__widget.height = parent.height;
		
		return __relation;
	}

	/// <summary>
	/// Same steps with the frame prefab that LGVUser builds when a RelationRamka widget exists.
	/// </summary>
	public static LGVUserRelation RelationRamka(UIWidget parent)
	{
		Object ramkaObj = Resources.Load( LGApplication.getPathToPrefab("User/LGVRelationRamka") );
		GameObject go = NGUITools.AddChild(parent.gameObject , ramkaObj  as GameObject  );

		LGVUserRelation __ramka = go.GetComponent<LGVUserRelation>();

		UIWidget __widget = go.GetComponent<UIWidget>();
		__widget.width = parent.width;
		__widget.height = parent.height;

		return __ramka;
	}

	/// <summary>
	/// When ignore is true only the ignore sprite shows, whatever relation holds; otherwise the
	/// sprite whose LGMUser constant equals relation shows.
	/// </summary>
	public void setRelation(int relation, bool ignore)
	{
		m_relation = relation;
		m_ignore = ignore;
		if(m_relationNobody) m_relationNobody.gameObject.SetActive(!ignore && relation == LGMUser.relationNobody );
		if(m_relationSelf) m_relationSelf.gameObject.SetActive(!ignore && relation == LGMUser.relationMe);
		if(m_relationEnemy) m_relationEnemy.gameObject.SetActive(!ignore && relation == LGMUser.relationEnemy );
		if(m_relationFriend) m_relationFriend.gameObject.SetActive(!ignore && relation == LGMUser.relationFriend);
		if(m_relationNeutral) m_relationNeutral.gameObject.SetActive(!ignore && relation == LGMUser.relationNeutral);
		if(m_relationIgnore) m_relationIgnore.gameObject.SetActive(ignore);
	}
	
	public override void onStart()
	{
		m_relationNobody = this.find<UISprite>("RelationNobody");
		m_relationSelf = this.find<UISprite>("RelationSelf");
		m_relationFriend = this.find<UISprite>("RelationFriend");
		m_relationNeutral = this.find<UISprite>("RelationNeutral");
		m_relationEnemy = this.find<UISprite>("RelationEnemy");
		m_relationIgnore = this.find<UISprite>("RelationIgnore");

		// Reapplies stored state, so a setRelation call made before onStart still takes effect.
		setRelation(m_relation, m_ignore);
	}
}
