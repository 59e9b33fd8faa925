// Stand-in for Ultimate Mobile's UM_PlayerTemplate: the signed-in game-service player.
using UnityEngine;

public class UM_PlayerTemplate
{
	public UM_PlayerTemplate(string id, string name, Texture2D photo)
	{
		PlayerId = id;
		Name = name;
		SmallPhoto = photo;
	}

	public string PlayerId { get; }
	public string Name { get; }
	public Texture2D SmallPhoto { get; }
}
