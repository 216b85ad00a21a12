// Stand-in for UnityEngine.Application.installerName: the package name of the store that installed the app, as the host sets it (none by default).
namespace UnityEngine
{
	public sealed partial class Application
	{
		public static string installerName { get; set; }
	}
}
