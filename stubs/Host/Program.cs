// Stand-in for the engine's host: runs the frame loop, prints the program's log and takes a player's input, one command a line.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Navigator;

public static class Program
{
	private const float frameTime = 1f / 60f;

	public static int Main()
	{
		LGApplication.m_logConsole = true;
		BlockingCollection<string> input = new BlockingCollection<string>();
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();

		Scenes.start();
		DateTime waitUntil = DateTime.MinValue;
		while (!Engine.quit)
		{
			DateTime frameStart = DateTime.Now;
			Engine.frame(frameTime);
			if (frameStart >= waitUntil && input.TryTake(out string command))
			{
				try
				{
					waitUntil = run(command.Trim(), frameStart);
				}
				catch (Exception ex)
				{
					Console.WriteLine("host: " + command + ": " + ex);
				}
			}
			else if (frameStart >= waitUntil && input.IsCompleted)
				break;
			int rest = (int)(frameTime * 1000 - (DateTime.Now - frameStart).TotalMilliseconds);
			if (rest > 0)
				Thread.Sleep(rest);
		}
		Console.Out.Flush();
		return 0;
	}

	private static DateTime run(string command, DateTime now)
	{
		if (command.Length == 0 || command.StartsWith("#"))
			return now;
		Console.WriteLine("> " + command);
		string[] words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "wait":
				return now.AddSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
			case "tap":
				tap(words[1], words.Length > 2 ? words[2] : null);
				break;
			case "type":
				UIInput field = find<UIInput>(top(), words[1]);
				if (field == null && top() != null) // the prefab's input: on a placeholder, looked up is made
					field = (find<Transform>(top(), words[1]) ?? top().transform.Find(words[1])).GetComponent<UIInput>();
				if (field == null)
					Console.WriteLine("host: no input " + words[1]);
				else
					field.value = words.Length > 2 ? words[2] : string.Empty;
				break;
			case "back":
				Engine.keyDown(KeyCode.Escape);
				break;
			case "pause":
				Engine.pause(true);
				break;
			case "resume":
				Engine.pause(false);
				break;
			case "show":
				Console.Write(show());
				break;
			case "quit":
				Engine.quit = true;
				break;
			default:
				Console.WriteLine("host: commands are tap HANDLER [OBJECT], type INPUT TEXT, back, pause, resume, wait SECONDS, show, quit");
				break;
		}
		return now;
	}

	// The scene on top of the navigator's stack, else the starter's last root.
	private static GameObject top()
	{
		LGNavigator navigator = LGApplication.app() != null ? LGApplication.app().navigator() : null;
		if (navigator != null && navigator.sceneCount() > 0)
			return navigator.sceneAt(navigator.sceneCount() - 1).gameObject;
		return null;
	}

	private static T find<T>(GameObject scene, string name) where T : Component
	{
		if (scene == null)
			return null;
		foreach (T item in scene.GetComponentsInChildren<T>(false))
			if (item.gameObject.name == name || path(scene, item.transform) == name)
				return item;
		foreach (GameObject modal in modals())
			foreach (T item in modal.GetComponentsInChildren<T>(false))
				if (item.gameObject.name == name || path(modal, item.transform) == name)
					return item;
		return null;
	}

	// A touch on a button calls the handler it is wired to: on the top scene, or on a component of the named object in it
	// (a name, or parent/name as show prints it).
	private static void tap(string handler, string objectName)
	{
		GameObject scene = top();
		if (scene == null)
		{
			Console.WriteLine("host: no scene yet");
			return;
		}
		Transform target = objectName == null ? scene.transform : find<Transform>(scene, objectName);
		if (target == null)
		{
			Console.WriteLine("host: no object " + objectName);
			return;
		}
		UIButton[] buttons = target.GetComponents<UIButton>();
		if (buttons.Length > 0 && !buttons[0].isEnabled)
		{
			Console.WriteLine("host: " + objectName + " is disabled");
			return;
		}
		// A button wired to the scene: the handler is on the scene, not on the button.
		foreach (Component component in target.GetComponents<Component>().Concat(scene.GetComponents<Component>()))
		{
			// Unlike NGUI, where a click makes a UIButton run the EventDelegates in its onClick
			// list, this host looks the handler up by name. It invokes the first public
			// parameterless instance method with that name that it finds on the target's
			// components, then on the scene's. Any other wiring or arguments set on the button are
			// not used.
			MethodInfo method = component.GetType().GetMethod(handler, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(component, null);
				return;
			}
		}
		Console.WriteLine("host: no handler " + handler + (objectName == null ? " on the scene" : " on " + objectName));
	}

	private static GameObject[] modals()
	{
		LGRoot root = LGApplication.root();
		if (root == null)
			return new GameObject[0];
		Transform modal = root.transform.parent.Find("Modal");
		System.Collections.Generic.List<GameObject> list = new System.Collections.Generic.List<GameObject>();
		foreach (Transform child in modal.GetComponentsInChildren<Transform>(false))
			if (child.parent == modal)
				list.Add(child.gameObject);
		return list.ToArray();
	}

	// The renderer's stand-in: the top scene's name, the text of its active labels and inputs and its pictures' sizes, then the modals'.
	public static string show()
	{
		StringBuilder text = new StringBuilder();
		GameObject scene = top();
		if (scene == null)
			return "scene (none)\n";
		text.Append("scene ").Append(scene.GetComponent<LGNavigatorScene>().GetType().Name).Append('\n');
		texts(scene, text);
		foreach (GameObject modal in modals())
			if (modal.activeInHierarchy)
			{
				text.Append("modal ").Append(modal.name).Append('\n');
				texts(modal, text);
			}
		return text.ToString();
	}

	private static void texts(GameObject root, StringBuilder text)
	{
		foreach (UIInput field in root.GetComponentsInChildren<UIInput>(false))
			text.Append("  input ").Append(path(root, field.transform)).Append(": ").Append(field.value).Append('\n');
		foreach (UILabel label in root.GetComponentsInChildren<UILabel>(false))
			if (!string.IsNullOrEmpty(label.text) && label.GetComponents<UIInput>().Length == 0)
				text.Append("  ").Append(path(root, label.transform)).Append(": ").Append(label.text).Append('\n');
		foreach (UITexture picture in root.GetComponentsInChildren<UITexture>(false))
			if (picture.mainTexture != null && picture.mainTexture.width > 0)
				text.Append("  ").Append(path(root, picture.transform)).Append(": picture ").Append(picture.mainTexture.width).Append('x').Append(picture.mainTexture.height).Append('\n');
	}

	private static string path(GameObject root, Transform item)
	{
		string name = item.name;
		if (item.parent != null && item.parent != root.transform)
			name = item.parent.name + "/" + name;
		return name;
	}
}
