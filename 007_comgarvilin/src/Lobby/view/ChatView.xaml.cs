using Xamarin.Forms;

using com.garvilin.Common.App;
using com.garvilin.Common.Net;
using com.garvilin.Lobby.game;
using com.garvilin.Common.Util;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;

namespace com.garvilin.Lobby.view
{
	/// <summary>
	/// An empty grid; it has no children or behavior of its own.
	/// </summary>
	public class ChatView : Grid
	{
		public ChatView()
		{
		}
	}
}
