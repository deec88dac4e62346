using com.garvilin.Common.Resource;

namespace com.garvilin.Lobby
{
	public class CommonLobby
	{
		public static string ResourceModule = "common_lobby";
		public static string ResourceRoot = "com.garvilin.Lobby.Properties.Resources";

		/// <summary>
		/// Must run before any GetString on ResourceModule; App.Initialize calls it before
		/// extraction.
		/// </summary>
		public static void Init()
		{
			ResourceManager.Instance.AddLoader(ResourceModule, new ResourceLoaderNET(ResourceRoot, typeof(CommonLobby).Assembly));
		}
	}
}
