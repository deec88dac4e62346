/*
 * Implements the lobby in memory without a server. Join sets up one room and a local host member,
 * Bye removes them, and the other operations do nothing or report success. IsLogin is true from
 * Join until the next Bye.
 */
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Net
{
  public class LobbyClientLocal : LobbyClient
  {
    private bool _login = false;

    /*
     * methods
     */

    public override bool IsLogin()
    {
      return _login;
    }

    /// <summary>
    /// Completes at once; the HTTP client, host and port are not used.
    /// </summary>
    public override Task Init(HTTP http, string host, int port)
    {
      return Task.FromResult((object)null);
    }

    public override void Destroy()
    {
    }

    /// <summary>
    /// Only globalRoom, playerName, color, status, info and appVersion are used. Rooms and members
    /// are cleared first, so the room and member added here are the first entries read back at the
    /// end. The local player is always marked as host with no ConnectTo.
    /// </summary>
    public override void Join(bool createApp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string link, string clientaddress, bool canhost)
    {
      // Delete room
      ClearRoom();

      // Lobby room
      AddRoom(new LobbyRoom
              {
                Name = globalRoom,
                IsPassword = false
              });

      // Delete member
      ClearMember();

      // Add host member
      LocalMember = new LobbyMember
                    {
                      Name = playerName,
                      Host = true,
                      Connect = false,
                      Start = false,

                      Color = color,
                      Status = status,
                      Info = info,
                      Address = "",

                      ConnectTo = null,
                      AppVersion = appVersion
                    };
      AddMember(LocalMember);

      // Passes the local member, the only member left after the clear above, to the only room's
      // AddMember.
      GetRooms().First().AddMember(GetMembers().First());

      _login = true;
    }

    public override void Bye()
    {
      // リソース
      ClearMember();
      ClearRoom();

      // ローカルメンバ
      LocalMember = null;

      // ログアウト状態
      _login = false;
    }

    public override bool CreateRoom(string roomName, string password, string message)
    {
      return true;
    }

    public override bool JoinRoom(string roomName, string password)
    {
      return true;
    }

    public override void QuitRoom(string roomName)
    {
    }

    public override void Change(string gameVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link)
    {
    }

    public override void Host()
    {
    }

    public override void Connect(string playerName)
    {
    }

    public override void GameStart()
    {
    }

    public override void GameOver()
    {
    }

    public override void Cancel()
    {
    }

    public override void SendMessage(string message)
    {
    }
  }
}
