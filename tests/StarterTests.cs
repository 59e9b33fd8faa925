/*
 * Runs the starter component on the shared engine and records which level it loads, with and
 * without a player id.
 */
using System;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class StarterTests
{
	private static string startWith(string player, int frames)
	{
		Engine.reset();
		Environment.SetEnvironmentVariable("LG_PLAYER", player);
		string loaded = null;
		Engine.levelBuilder = name => loaded = name;
		new GameObject("Starter").AddComponent<LGStanStarter>();
		// Each frame is 0.1 s, so 105 frames give 10.5 s, just past the ten seconds the fallback
		// test allows.
		for (int i = 0; i < frames && loaded == null; i++)
			Engine.frame(0.1f);
		Environment.SetEnvironmentVariable("LG_PLAYER", null);
		return loaded;
	}

	[Fact]
	public void loadsTheMainLevelOnceTheGameServiceConnects()
	{
		Assert.Equal("lgAppMain", startWith("player-1", 5));
	}

	[Fact]
	public void loadsTheMainLevelWithinTenSecondsWhenTheServiceFails()
	{
		Assert.Equal("lgAppMain", startWith(null, 105));
	}
}
