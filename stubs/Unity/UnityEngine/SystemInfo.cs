// Stand-in for UnityEngine.SystemInfo and DeviceType: a phone; deviceUniqueIdentifier from LG_DEVICE.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Model, type and operating system are fixed phone values, where Unity reports the real
	/// device.
	/// </summary>
	public sealed class SystemInfo
	{
		public static string deviceModel => "Stand-in phone";
		public static string deviceName => Environment.MachineName;
		public static DeviceType deviceType => DeviceType.Handheld;
		public static string operatingSystem => "Android OS 5.0 / API-21";

		public static string deviceUniqueIdentifier =>
			Engine.setting("LG_DEVICE") ?? Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop,
	}
}
