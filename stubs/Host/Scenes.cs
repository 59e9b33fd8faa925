// Stand-in for the engine's scene assets: builds the two Unity scenes in code, with just the objects the program looks up.
using UnityEngine;
using SELSALIO.Common;

public static class Scenes
{
	public const string starter = "starter";
	public const string main = "lgAppMain";

	// Engine.levelBuilder: the starter scene holds LGStanStarter; lgAppMain holds the NGUI root that LGRoot starts from.
	public static void build(string name)
	{
		if (name == starter)
		{
			new GameObject("Starter").AddComponent<LGStanStarter>();
			return;
		}
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		root.AddComponent<UIPanel>();
		panel(root, "Background");
		panel(root, "Common");
		panel(root, "Modal");
		panel(root, "SplashForStan");
		panel(root, "Camera").AddComponent<LGRoot>();
	}

	private static GameObject panel(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.AddComponent<UIPanel>();
		return child;
	}

	// Loads the starter scene the way the engine opens the program.
	public static void start()
	{
		Engine.levelBuilder = build;
		build(starter);
	}
}
