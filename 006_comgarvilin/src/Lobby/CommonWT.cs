/*
 * Declares an empty internal class in the lobby namespace, with no fields, members or behavior.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;
using System.Runtime.CompilerServices;

namespace com.garvilin.Lobby
{
    class CommonWT
    {
    }
}
