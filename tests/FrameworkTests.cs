/*
 * Each test builds what it checks on its own, except the navigator test, which starts the whole
 * engine and must destroy and reset it in its finally block. The event tests move time by hand:
 * they pass each moment to LGApplication.update and then call the manager's update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;
using Xunit;

// The rules the start rests on: the event bus, the packs' XML, the navigator's stack, the session's config.
[Collection("engine")]
public class FrameworkTests
{
	/// <summary>
	/// The clock is set before the manager starts, so a schedule made next counts from `now`, which
	/// is 1000 in both event tests.
	/// </summary>
	private static LGEventManager manager(long now)
	{
		LGApplication.update(now);
		LGEventManager m = new LGEventManager();
		m.create();
		m.start(0);
		return m;
	}

	[Fact]
	public void eventsGoInSubscriptionOrderAndAHandlerRemovedDuringDispatchIsNotCalled()
	{
		LGEventManager m = manager(1000);
		object first = new object(), second = new object();
		List<string> seen = new List<string>();
		Action<LGEvent> late = e => seen.Add("late");
		Action<LGEvent> removed = e => seen.Add("second");
		// During dispatch this handler unsubscribes the second handler and subscribes `late`; the
		// assert shows that neither runs in that same dispatch.
		m.eventSign(first, "x", e => { seen.Add("first"); m.eventUnsign(second, "x", removed); m.eventSign(first, "x", late); });
		m.eventSign(second, "x", removed);
		m.eventSend(this, "x", null, 0);
		Assert.Equal(new[] { "first" }, seen);
		// The count of 2 is this handler plus `late`, both subscribed under `first`.
		Assert.Equal(2, m.eventUnsignAll(first));
	}

	[Fact]
	public void aScheduleFiresAfterItsDelayEveryPeriodForItsCount()
	{
		LGEventManager m = manager(1000);
		int fired = 0;
		m.eventSign(this, "tick", e => fired++);
		// Traced by the loop: 1040 fires nothing and 1050 fires once, so 50 is the delay; 1150
		// fires again, and 1250 and 1350 add nothing once the count of 2 is spent.
		m.eventSchedule(this, "tick", 2, 100, 50);
		foreach (long t in new long[] { 1040, 1050, 1100, 1150, 1250, 1350 })
		{
			LGApplication.update(t);
			m.update();
			if (t == 1040) Assert.Equal(0, fired);
			if (t == 1050) Assert.Equal(1, fired);
		}
		Assert.Equal(2, fired);
	}

	[Fact]
	public void packsEscapeAttributesAndTheParserDecodesThem()
	{
		LGData d = new LGData("user");
		d.attrAdd("nick", "a&b<c>\"d'e");
		string xml = LGSessionPack.toXml(d);
		Assert.DoesNotContain("a&b<", xml);
		Assert.Equal("a&b<c>\"d'e", LGData.lgDataFromString(xml).attrStr("nick"));
		Assert.Equal("x<y", LGData.lgDataFromString("<user nick=\"x&lt;y\"/>").attrStr("nick"));
	}

	[Fact]
	public void theConfigTakesTheFirstCompleteProxyAndRefusesNone()
	{
		LGSessionConfig config = new LGSessionConfig();
		Assert.False(config.fromData(null));
		// This proxy has no port, so the config refuses it; below, the first proxy has an empty
		// http and `b` is chosen.
		Assert.False(config.fromData(LGData.lgDataFromString("<config><proxy http=\"http://h/proxy\" addr=\"h\"/></config>")));
		Assert.True(config.fromData(LGData.lgDataFromString("<config><proxy http=\"\" addr=\"a\" port=\"1\"/><proxy http=\"http://b/proxy\" addr=\"b\" port=\"8766\"/></config>")));
		config.proxySelect();
		Assert.Equal("b", config.proxyActive().m_socketAddr);
		Assert.Equal(8766, config.proxyActive().m_socketPort);
	}

	private static string top()
	{
		LGNavigator n = LGApplication.app().navigator();
		return n.sceneAt(n.sceneCount() - 1).GetType().Name;
	}

	private static void run(Func<bool> until)
	{
		// Polls for at most 600 frames and never fails by itself; only the asserts that follow
		// catch a timeout.
		for (int i = 0; i < 600 && !until(); i++)
		{
			Engine.frame(0.02f);
			System.Threading.Thread.Sleep(10);
		}
	}

	[Fact]
	public void theNavigatorPushesGoesBackAndPopsToAScene()
	{
		Engine.reset();
		Environment.SetEnvironmentVariable("LG_SERVER", null);
		Environment.SetEnvironmentVariable("LG_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lgdata-" + Guid.NewGuid().ToString("N")));
		Scenes.start();
		try
		{
			run(() => LGApplication.app() != null && LGApplication.app().navigator().sceneCount() > 0 && top() == "LGSEnter");
			LGNavigator n = LGApplication.app().navigator();
			int count = n.sceneCount();
			n.sceneLoadWithAnimForw("LGSHelp");
			// Back stays unavailable until the forward animation ends, so the test waits for it.
			Assert.False(n.canDoBack());
			run(() => n.canDoBack());
			Assert.Equal(count + 1, n.sceneCount());
			Assert.Equal("LGSHelp", top());
			n.sceneBack();
			run(() => n.canDoBack());
			Assert.Equal("LGSEnter", top());
			n.sceneLoadWithoutAnim("LGSHelp");
			// Pops down to LGSEnter and pushes LGSError on top of it, as the next two asserts
			// check.
			n.scenePopToAndPush(new[] { "LGSEnter" }, "LGSError", "message");
			run(() => n.canDoBack());
			Assert.Equal("LGSError", top());
			Assert.Equal("LGSEnter", n.sceneAt(n.sceneCount() - 2).GetType().Name);
		}
		finally
		{
			LGApplication.destroy(LGApplication.root());
			Engine.reset();
		}
	}
}
