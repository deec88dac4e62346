/*
 * Keeps the lobby's member and room lists for a client and mirrors every change into observable
 * collections for the UI. Subclasses supply the protocol side through the abstract login, room and
 * game operations. Each Add, Remove or Clear changes the plain list under lock(this), then passes
 * the same change to the UI collection through UIDispatcher, outside the lock. Messages are kept
 * only in the UI collection. Incoming commands can be routed by name through CallbackTable, which
 * AddCallback fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using System.Threading.Tasks;

namespace com.garvilin.Common.Net
{
  public abstract class LobbyClient
  {
    public abstract bool IsLogin();

    public abstract Task Init(HTTP http, string host, int port);

    public abstract void Destroy();

    public abstract void Join(bool createApp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string link, string clientaddress, bool canhost);

    public abstract void Bye();

    public abstract bool CreateRoom(string roomName, string password, string message);

    public abstract bool JoinRoom(string roomName, string password);

    public abstract void QuitRoom(string roomName);

    public abstract void Change(string gameVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link);

    public abstract void Host();

    public abstract void Connect(string playerName);

    public abstract void GameStart();

    public abstract void GameOver();

    public abstract void Cancel();

    public abstract void SendMessage(string message);

    /// <summary>
    /// The plain list is changed inside the lock, while the UI copy is updated through the
    /// dispatcher after the lock is released.
    /// </summary>
    public void AddMember(LobbyMember member)
    {
      lock(this)
      {
        _members.Add(member);
      }

      UIDispatcher.UIDispatch(() => MembersUI.Add(member));
    }

    public void RemoveMember(LobbyMember member)
    {
      lock(this)
      {
        _members.Remove(member);
      }

      UIDispatcher.UIDispatch(() => MembersUI.Remove(member));
    }

    public void ClearMember()
    {
      lock(this)
      {
        _members.Clear();
      }

      UIDispatcher.UIDispatch(() => MembersUI.Clear());
    }

    public List<LobbyRoom> GetRooms()
    {
      return _rooms;
    }

    public void AddRoom(LobbyRoom room)
    {
      lock(this)
      {
        _rooms.Add(room);
      }

      UIDispatcher.UIDispatch(() => RoomsUI.Add(room));
    }

    public void RemoveRoom(LobbyRoom room)
    {
      lock(this)
      {
        _rooms.Remove(room);
      }

      UIDispatcher.UIDispatch(() => RoomsUI.Remove(room));
    }

    public void ClearRoom()
    {
      lock(this)
      {
        _rooms.Clear();
      }

      UIDispatcher.UIDispatch(() => RoomsUI.Clear());
    }

    public void AddMessage(LobbyMessage message)
    {
      UIDispatcher.UIDispatch(() => MessagesUI.Add(message));
    }

    public void ClearMessage()
    {
      UIDispatcher.UIDispatch(() => MessagesUI.Clear());
    }

    public LobbyMember LocalMember
    {
      get; set;
    }

    public ObservableCollection<LobbyMember> MembersUI
    {
      get; set;
    }

    // observable collection for ui
    public ObservableCollection<LobbyRoom> RoomsUI
    {
      get; set;
    }

    public ObservableCollection<LobbyMessage> MessagesUI
    {
      get; set;
    }

    /// <summary>
    /// Maps a command name to the handlers registered for it; AddCallback creates each list the
    /// first time its name is used.
    /// </summary>
    public Dictionary<string, List<CommandDelegate>> CallbackTable
    {
      get; set;
    }

    public delegate bool CommandDelegate(LobbyCommand command);

    public delegate void ErrorCallback(string message);

    public ErrorCallback OnError = null;

    public List<LobbyMember> _members = new List<LobbyMember>();

    public List<LobbyRoom> _rooms = new List<LobbyRoom>();

    /*
     * methods
     */

    public LobbyClient()
    {
      CallbackTable = new Dictionary<string, List<CommandDelegate>>();

      MembersUI = new ObservableCollection<LobbyMember>();
      RoomsUI = new ObservableCollection<LobbyRoom>();
      MessagesUI = new ObservableCollection<LobbyMessage>();
    }

    public List<LobbyMember> GetMembers()
    {
      return _members;
    }

    /// <summary>
    /// A handler is added once per command name: registering the same delegate again for the same
    /// name leaves the list unchanged.
    /// </summary>
    public virtual void AddCallback(string command, CommandDelegate callback)
    {
      if(!CallbackTable.ContainsKey(command))
      {
        CallbackTable.Add(command, new List<CommandDelegate>());
      }

      if(!CallbackTable[command].Contains(callback))
      {
        CallbackTable[command].Add(callback);
      }
    }

    /// <summary>
    /// Names are matched ignoring case, and the result is null both when no member matches and when
    /// more than one does. For example, members "Bob" and "bob" make GetMember("BOB") return null.
    /// </summary>
    public LobbyMember GetMember(string name)
    {
      lock(this)
      {
        var ms = from x in GetMembers()
                 where x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)
                 select x;

        if(ms.Count() == 1)
        {
          return ms.First();
        }

        return null;
      }
    }

    /// <summary>
    /// With no rooms the result is null. A null name picks the first room in list order. Otherwise,
    /// as in GetMember, a room is returned only when exactly one name matches ignoring case.
    /// </summary>
    public LobbyRoom GetRoom(string name)
    {
      lock(this)
      {
        if(GetRooms().Count == 0)
        {
          return null;
        }

        if(name == null)
        {
          return GetRooms()[0];
        }

        var rs = from x in GetRooms()
                 where x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)
                 select x;

        if(rs.Count() == 1)
        {
          return rs.First();
        }

        return null;
      }
    }

    /// <summary>
    /// Lists the members of the named room that belong to the local player's game, host-capable
    /// ones first and the rest after. The host is LocalMember itself when it hosts, otherwise the
    /// member it is connected to. A member counts when it is that host or its ConnectTo points to
    /// it, so if hostMember ends up null, members whose ConnectTo is null match. Unless exactly one
    /// room name matches, the list is empty.
    /// </summary>
    public List<LobbyMember> Snapshot(string room)
    {
      var ret = new List<LobbyMember>();
      lock(this)
      {
        var rs = from x in GetRooms()
                 where x.Name.Equals(room, StringComparison.OrdinalIgnoreCase)
                 select x;

        if(rs.Count() == 1)
        {
          LobbyMember hostMember = null;
          if(LocalMember.Host)
          {
            hostMember = LocalMember;
          }
          else
          {
            hostMember = LocalMember.ConnectTo;
          }

          ret.AddRange(from x in rs.First().Members
                       where x.CanHost && (x == hostMember || x.ConnectTo == hostMember)
                       select x);

          ret.AddRange(from x in rs.First().Members
                       where !x.CanHost && (x == hostMember || x.ConnectTo == hostMember)
                       select x);
        }

        return ret;
      }
    }
  }
}
