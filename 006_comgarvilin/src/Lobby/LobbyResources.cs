/*
 * Holds one shared Properties.Resources instance, created by the static constructor and
 * replaceable through the setter.
 */
using com.garvilin.Common.Resource;

namespace com.garvilin.Lobby
{
    public class LobbyResources
    {
        public static Properties.Resources Resources
        {
            get;
            set;
        }

        static LobbyResources()
        {
            Resources = new Properties.Resources();
        }
    }
}
