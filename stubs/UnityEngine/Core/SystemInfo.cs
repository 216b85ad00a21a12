// Stand-in for UnityEngine.SystemInfo: values of the machine the stand-in runs on.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public sealed partial class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return "PC"; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static string graphicsDeviceVersion { get { return "None"; } }
	}
}
