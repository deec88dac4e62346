namespace com.garvilin.Lobby
{
	/// <summary>
	/// The lobby connections the game tells apart when a battle ends or fails. Host is the lobby
	/// connection that stays while battles come and go, where players host and join by hand
	/// (LobbyCS.ConnectionType.NoConnect): the game goes back to its chat. A LAN or Internet
	/// lobby, opened for one battle, ends with it.
	/// </summary>
	public static class ConnectionID
	{
		public const LobbyCS.ConnectionType Host = LobbyCS.ConnectionType.NoConnect;
	}
}
