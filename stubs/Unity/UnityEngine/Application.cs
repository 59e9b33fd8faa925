// Stand-in for UnityEngine.Application: the Android build, settings from Engine.setting.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;

		/// <summary>
		/// Only Russian or English, taken from LG_LANGUAGE rather than the device.
		/// </summary>
		public static SystemLanguage systemLanguage =>
			string.Equals(Engine.setting("LG_LANGUAGE"), "Russian", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Russian : SystemLanguage.English;

		public static string persistentDataPath
		{
			get
			{
				string path = Engine.setting("LG_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "lgdata");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name)
		{
			Engine.s_level = name;
		}

		public static void OpenURL(string url)
		{
			// Only prints the URL; nothing opens.
			Console.WriteLine("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			Engine.quit = true;
		}
	}
}
