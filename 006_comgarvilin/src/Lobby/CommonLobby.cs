using com.garvilin.Common.Resource;

namespace com.garvilin.CommonLobby
{
	public class CommonLobby
	{
		public static string ResourceRoot = "com.garvilin.Lobby.Properties.Resources";

		/// <summary>
		/// Must run before any GetString of the lobby's keys; App.Initialize calls it before
		/// extraction.
		/// </summary>
		public static void Init()
		{
			ResourceManager.Instance.AddLoader(new ResourceLoaderNET(ResourceRoot, typeof(CommonLobby).Assembly));
		}
	}
}
