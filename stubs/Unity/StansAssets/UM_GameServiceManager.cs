// Stand-in for Ultimate Mobile's UM_GameServiceManager: signs in the player named by LG_PLAYER, else fails.
using System;
using UnityEngine;

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected;
	public static event Action OnPlayerDisconnected;

	UM_ConnectionState m_state = UM_ConnectionState.DISCONNECTED;
	UM_PlayerTemplate m_player;

	public UM_ConnectionState ConnectionSate
	{
		get { return m_state; }
	}

	public UM_PlayerTemplate Player
	{
		get { return m_player; }
	}

	public void Connect()
	{
		string id = Engine.setting("LG_PLAYER");
		if (id == null)
		{
			m_state = UM_ConnectionState.DISCONNECTED;
			Engine.post(() => OnPlayerDisconnected?.Invoke());
			return;
		}
		// Without LG_PLAYER_NAME the name is the id, and the photo is a new texture.
		m_player = new UM_PlayerTemplate(id, Engine.setting("LG_PLAYER_NAME") ?? id, new Texture2D(64, 64));
		m_state = UM_ConnectionState.CONNECTED;
		Engine.post(() => OnPlayerConnected?.Invoke());
	}
}
