/*
 * Finds a UPnP internet gateway behind each active wired or wireless IPv4 adapter and uses its WAN
 * connection service over SOAP to check, add and remove TCP port mappings. GetAddresses walks the
 * Windows adapter list from GetAdaptersAddresses and returns one NetworkInformation per usable
 * adapter. The public methods then call Init on each adapter's gateway, which sends an SSDP
 * search, fetches the device description and stores the control URL and service type. Exec and
 * IsOpen rely on that stored state, so Init must succeed before either is used, and each later
 * Init replaces it. Every request goes through the one shared HTTP object, which is reset before
 * each use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// Instance state (_uri, _serviceType and the shared _http) is overwritten by every Init and
    /// reused by every Exec, so overlapping calls on one instance share it.
    /// </summary>
    public class UPnP
    {
        private const int ERROR_SUCCESS = 0;
        /// <summary>
        /// Win32 code returned when the buffer given to GetAdaptersAddresses is too small;
        /// GetAddresses handles it like any other non-zero result, by logging and throwing.
        /// </summary>
        public const int ERROR_BUFFER_OVERFLOW = 111;

        /// <summary>
        /// Byte size of the single unmanaged buffer that GetAddresses allocates and hands to
        /// GetAdaptersAddresses.
        /// </summary>
        public const int WORKING_BUFFER_SIZE = 15000;
        /// <summary>
        /// Both lengths size fixed arrays inside IP_ADAPTER_ADDRESSES and must match the native
        /// layout, or every field after them is read from the wrong offset.
        /// </summary>
        private const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
        private const int MAX_DHCPV6_DUID_LENGTH = 130;

        /// <summary>
        /// AF_UNSPEC asks for adapters of both families; AF_INET and AF_INET6 are compared with the
        /// sa_family of each returned sockaddr.
        /// </summary>
        private const int AF_UNSPEC = 0;
        private const int AF_INET = 2;
        private const int AF_INET6 = 23;

        /// <summary>
        /// Interface types GetAddresses accepts; its filter compares against the constant 6 and the
        /// literal 71.
        /// </summary>
        private const int IF_TYPE_ETHERNET_CSMACD = 6;
        private const int IF_TYPE_IEEE80211 = 71;

        /// <summary>
        /// GetAddresses compares TunnelType against a literal 0, which has the same value as this
        /// constant.
        /// </summary>
        private const int TUNNEL_TYPE_NONE = 0;

        /// <summary>
        /// Bit flags for GetAdaptersAddresses; GetAddresses ORs together SKIP_ANYCAST,
        /// SKIP_MULTICAST, SKIP_DNS_SERVER and INCLUDE_GATEWAYS, so only unicast and gateway lists
        /// are filled.
        /// </summary>
        private const int GAA_FLAG_SKIP_UNICAST = 0x0001;
        private const int GAA_FLAG_SKIP_ANYCAST = 0x0002;
        private const int GAA_FLAG_SKIP_MULTICAST = 0x0004;
        private const int GAA_FLAG_SKIP_DNS_SERVER = 0x0008;
        private const int GAA_FLAG_INCLUDE_PREFIX = 0x0010;
        private const int GAA_FLAG_SKIP_FRIENDLY_NAME = 0x0020;
        private const int GAA_FLAG_INCLUDE_WINS_INFO = 0x0040;
        private const int GAA_FLAG_INCLUDE_GATEWAYS = 0x0080;
        private const int GAA_FLAG_INCLUDE_ALL_INTERFACES = 0x0100;
        private const int GAA_FLAG_INCLUDE_ALL_COMPARTMENTS = 0x0200;
        private const int GAA_FLAG_INCLUDE_TUNNEL_BINDINGORDER = 0x0400;

        /// <summary>
        /// Absolute control URL resolved by Init; every Exec posts to it.
        /// </summary>
        private string _uri;

        /// <summary>
        /// One HTTP client for all requests; callers reset it with Init() and read Code and ResData
        /// right after Execute, before the next request replaces them.
        /// </summary>
        private HTTP _http;

        /// <summary>
        /// Fills the buffer with a linked list of IP_ADAPTER_ADDRESSES records; SizePointer carries
        /// the buffer size in and the needed size out.
        /// </summary>
        [DllImport("Iphlpapi.dll")]
        public static extern uint GetAdaptersAddresses(uint Family, uint Flags, IntPtr Reserved, IntPtr AdapterAddresses, ref uint SizePointer);

        /// <summary>
        /// Service type URN picked by Init; it becomes the xmlns of each SOAP body and the prefix
        /// of the SOAPAction header, and stays empty until an Init finds a service.
        /// </summary>
        private string _serviceType = "";

        /// <summary>
        /// Addresses of one adapter, keyed by family, with at most one gateway and one local
        /// address per family: the first the OS list gives.
        /// </summary>
        private class NetworkInformation
        {
            public Dictionary<AddressFamily, IPAddress> Gateway { get; set; }
            public Dictionary<AddressFamily, IPAddress> LocalAddress { get; set; }

            public NetworkInformation()
            {
                Gateway = new Dictionary<AddressFamily, IPAddress>();
                LocalAddress = new Dictionary<AddressFamily, IPAddress>();
            }
        }

        /// <summary>
        /// Thrown by Exec for any HTTP status other than 200; IsOpen reads StatusCode 500 as the
        /// end of the mapping table.
        /// </summary>
        private class HTTPException : Exception
        {
            public int StatusCode { get; set; }
        }

        /// <summary>
        /// Only stores the client; no network work happens until a public method runs Init.
        /// </summary>
        public UPnP(HTTP http)
        {
            _http = http;
        }

        /// <summary>
        /// Generic header read first only to learn sa_family; the same pointer is then read again
        /// as sockaddr_v4 or sockaddr_v6.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct sockaddr
        {
            public UInt16 sa_family;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=14)]
            public Byte[] sa_data;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct in_addr
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Byte[] s_b;
            public UInt32 S_addr;
        }

        /// <summary>
        /// The 16 bytes are passed whole to IPAddress, so the resulting address carries no scope
        /// id.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct in6_addr
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] u;
        }

        /// <summary>
        /// Only sin_addr.s_b is read; port and padding exist for layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct sockaddr_v4
        {
            public UInt16 sa_family;
            public UInt16 sin_port;
            public in_addr sin_addr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] sin_zero;
        }

        /// <summary>
        /// Only sin6_addr is read; the other fields keep the native offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct sockaddr_v6
        {
            public UInt16 sin6_family;
            public UInt16 sin6_port;
            public UInt32 sin6_flowinfo;
            public in6_addr sin6_addr;
            public UInt32 sin6_scope_id;
        }

        /// <summary>
        /// GetAddresses keeps only adapters whose status is IfOperStatusUp.
        /// </summary>
        private enum IF_OPER_STATUS
        {
            IfOperStatusUp = 1,
            IfOperStatusDown = 2,
            IfOperStatusTesting = 3,
            IfOperStatusUnknown = 4,
            IfOperStatusDormant = 5,
            IfOperStatusNotPresent = 6,
            IfOperStatusLowerLayerDown = 7
        }

        /// <summary>
        /// Only lpSockaddr is read; it points at a sockaddr owned by the adapter buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SOCKET_ADDRESS
        {
            public IntPtr lpSockaddr;
            public UInt32 iSockaddrLength;
        }

        [StructLayout(LayoutKind.Sequential, Pack=4)]
        private struct IF_LUID
        {
            public UInt64 Value;
        }

        /// <summary>
        /// The fields are private and unread; they exist so the struct has the native 16-byte size
        /// and later fields stay aligned.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct GUID
        {
            UInt32 Data1;
            UInt16 Data2;
            UInt16 Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            Byte[] Data4;
        }

        private enum NET_IF_CONNECTION_TYPE
        {
            NET_IF_CONNECTION_DEDICATED = 1,
            NET_IF_CONNECTION_PASSIVE = 2,
            NET_IF_CONNECTION_DEMAND = 3,
            NET_IF_CONNECTION_MAXIMUM = 4
        }

        /// <summary>
        /// GetAddresses drops any adapter whose tunnel type is not TUNNEL_TYPE_NONE.
        /// </summary>
        private enum TUNNEL_TYPE
        {
            TUNNEL_TYPE_NONE = 0,
            TUNNEL_TYPE_OTHER = 1,
            TUNNEL_TYPE_DIRECT = 2,
            TUNNEL_TYPE_6TO4 = 3,
            TUNNEL_TYPE_ISATAP = 4,
            TUNNEL_TYPE_TEREDO = 5,
            TUNNEL_TYPE_IPHTTPS = 6
        }

        /// <summary>
        /// Managed copy of the native adapter record; PtrToStructure copies by position, so field
        /// order and sizes must match exactly. Next points at the following adapter, or is zero at
        /// the end.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct IP_ADAPTER_ADDRESSES
        {
            /// <summary>
            /// Occupies the native Length/IfIndex union, so that Next lands at its native offset.
            /// </summary>
            public Int64 Alignment;
            public IntPtr Next;
            public IntPtr AdapterName;
            public IntPtr FirstUnicastAddress;
            public IntPtr FirstAnycastAddress;
            public IntPtr FirstMulticastAddress;
            public IntPtr FirstDnsServerAddress;
            public IntPtr DnsSuffix;
            public IntPtr Description;
            public IntPtr FriendlyName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_ADDRESS_LENGTH)]
            public Byte[] PhysicalAddress;
            public UInt32 PhysicalAddressLength;
            public UInt32 Flags;
            public UInt32 Mtu;
            public UInt32 IfType;
            public IF_OPER_STATUS OperStatus;
            public UInt32 Ipv6IfIndex;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public UInt32[] ZoneIndices;
            public IntPtr FirstPrefix;
            public UInt64 TransmitLinkSpeed;
            public UInt64 ReceiveLinkSpeed;
            public IntPtr FirstWinsServerAddress;
            public IntPtr FirstGatewayAddress;
            public UInt32 Ipv4Metric;
            public UInt32 Ipv6Metric;
            public IF_LUID Luid;
            public SOCKET_ADDRESS Dhcpv4Server;
            public UInt32 CompartmentId;
            public UPnP.GUID NetworkGuid;
            public NET_IF_CONNECTION_TYPE ConnectionType;
            public TUNNEL_TYPE TunnelType;
            public SOCKET_ADDRESS Dhcpv6Server;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DHCPV6_DUID_LENGTH)]
            public Byte[] Dhcpv6ClientDuid;
            public UInt32 Dhcpv6ClientDuidLength;
            public UInt32 Dhcpv6Iaid;
            public IntPtr FirstDnsSuffix;
        }

        /// <summary>
        /// Node of the gateway list; GetAddresses reads Address and follows Next.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct IP_ADAPTER_GATEWAY_ADDRESS
        {
            public UInt64 Alignment;
            public IntPtr Next;
            public SOCKET_ADDRESS Address;
        }

        /// <summary>
        /// The prefix, suffix and DAD enums only give IP_ADAPTER_UNICAST_ADDRESS its native field
        /// widths; their values are never inspected.
        /// </summary>
        private enum IP_PREFIX_ORIGIN
        {
            IpPrefixOriginOther = 0,
            IpPrefixOriginManual = 1,
            IpPrefixOriginWellKnown = 2,
            IpPrefixOriginDhcp = 3,
            IpPrefixOriginRouterAdvertisement = 4,
            IpPrefixOriginUnchanged = 1 << 4
        }

        private enum IP_SUFFIX_ORIGIN
        {
            IpSuffixOriginOther = 0,
            IpSuffixOriginManual = 1,
            IpSuffixOriginWellKnown = 2,
            IpSuffixOriginDhcp = 3,
            IpSuffixOriginLinkLayerAddress = 4,
            IpSuffixOriginRandom = 5,
            IpSuffixOriginUnchanged = 1 << 4
        }

        private enum IP_DAD_STATE
        {
            IpDadStateInvalid = 0,
            IpDadStateTentative = 1,
            IpDadStateDuplicate = 2,
            IpDadStateDeprecated = 3,
            IpDadStatePreferred = 4
        }

        /// <summary>
        /// Node of the unicast list; GetAddresses reads only Address and Next.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct IP_ADAPTER_UNICAST_ADDRESS
        {
            public UInt32 Length;
            public UInt32 Flags;
            public IntPtr Next;
            public SOCKET_ADDRESS Address;
            public IP_PREFIX_ORIGIN PrefixOrigin;
            public IP_SUFFIX_ORIGIN SuffixOrigin;
            public IP_DAD_STATE DadState;
            public UInt32 ValidLifetime;
            public UInt32 PreferredLifetime;
            public UInt32 LeaseLifetime;
            public byte OnLinkPrefixLength;
        }

        /// <summary>
        /// Returns true as soon as one adapter either looks directly reachable or has a gateway
        /// that Init can use, and false otherwise. A SocketException or WebException raised from
        /// inside the loop ends the search at once with false.
        /// </summary>
        public async Task<bool> CanMap()
        {
            try
            {
                List<AddressFamily> families = new List<AddressFamily>(new AddressFamily[]
                    {AddressFamily.InterNetwork});
                foreach (NetworkInformation address in GetAddresses())
                {
                    foreach (AddressFamily family in families)
                    {
                        if (address.Gateway.ContainsKey(family) == false &&
                            family == AddressFamily.InterNetwork &&
                            address.LocalAddress.ContainsKey(family) &&
                            _ipv4.Match(address.LocalAddress[family].ToString()).Success == false)
                        {
                            return true;
                        }

                        // Init catches its own socket errors and returns false, so a gateway with
                        // no UPnP service just moves the loop to the next adapter.
                        if (address.Gateway.ContainsKey(family) &&
                            address.LocalAddress.ContainsKey(family))
                        {
                            if (await Init(address.Gateway[family]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (SocketException)
            {
                return false;
            }
            catch (WebException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// For every usable adapter whose gateway answers Init, maps the same external and internal
        /// TCP port to that adapter's IPv4 address unless IsOpen already finds the mapping. An
        /// HTTPException for a non-200 status is not caught here and reaches the caller.
        /// </summary>
        public async Task AddPortMapping(int port, string description)
        {
            try
            {
                List<AddressFamily> families = new List<AddressFamily>(new AddressFamily[]
                    {AddressFamily.InterNetwork});
                foreach (NetworkInformation address in GetAddresses())
                {
                    foreach (AddressFamily family in families)
                    {
                        if (address.Gateway.ContainsKey(family) == false &&
                            family == AddressFamily.InterNetwork &&
                            address.LocalAddress.ContainsKey(family) &&
                            UPnP._ipv4.Match(address.LocalAddress[family].ToString()).Success == false)
                        {
                            // Ends the whole method with nothing mapped and nothing logged, even
                            // if later adapters have gateways.
                            return;
                        }

                        if (address.Gateway.ContainsKey(family) &&
                            address.LocalAddress.ContainsKey(family))
                        {
                            // Init runs again for each adapter, so the following IsOpen and Exec
                            // talk to this adapter's gateway.
                            if (await Init(address.Gateway[family]))
                            {
                                // UPnP Enabled?
                                if (await IsOpen(address.LocalAddress[family], port))
                                {
                                    // Already mapped for this local address and port: the mapping
                                    // is left as it is and the loop goes on.
                                    LogWriter.Instance.Out("UPnP:AddPortMapping already open:" + family.ToString() + ":" + port.ToString(),
                                        LogWriter.LogLevel.System);
                                    continue;
                                }

                                if (string.IsNullOrEmpty(
                                    await Exec("AddPortMapping",
                                        string.Format(CultureInfo.InvariantCulture,
                                            "<u:AddPortMapping xmlns:u=\"{0}\">\r\n" +
                                            "<NewRemoteHost></NewRemoteHost>\r\n" +
                                            "<NewExternalPort>{1}</NewExternalPort>\r\n" +
                                            "<NewProtocol>{5}</NewProtocol>\r\n" +
                                            "<NewInternalPort>{1}</NewInternalPort>\r\n" +
                                            "<NewInternalClient>{2}</NewInternalClient>\r\n" +
                                            "<NewEnabled>1</NewEnabled>\r\n" +
                                            "<NewPortMappingDescription>{3}</NewPortMappingDescription>\r\n" +
                                            "<NewLeaseDuration>{4}</NewLeaseDuration>\r\n" +
                                            "</u:AddPortMapping>",
                                            _serviceType,
                                            port,
                                            address.LocalAddress[family],
                                            description,
                                            0,
                                            "TCP"
                                        )
                                        )))
                                {
                                    // An empty reply counts as failure and becomes a
                                    // SocketException, which the catch below logs and rethrows.
                                    throw new SocketException();
                                }

                                LogWriter.Instance.Out("UPnP:AddPortMapping Succeed:" + family.ToString() + ":" + port.ToString(),
                                    LogWriter.LogLevel.System);
                            }
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("UPnP:AddPortMapping error:" + e.Message,
                    LogWriter.LogLevel.Error);
                throw;
            }
            catch (WebException we)
            {
                LogWriter.Instance.Out("UPnP:AddPortMapping error:" + we.Message,
                    LogWriter.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Mirrors AddPortMapping: for each usable gateway, deletes the TCP mapping of the port,
        /// but only where IsOpen finds one pointing at this adapter's address.
        /// </summary>
        public async Task DeletePortMapping(int port)
        {
            try
            {
                List<AddressFamily> families = new List<AddressFamily>(new AddressFamily[]
                    {AddressFamily.InterNetwork});
                foreach (NetworkInformation address in GetAddresses())
                {
                    foreach (AddressFamily family in families)
                    {
                        // Same directly-reachable test as in AddPortMapping; it returns at once
                        // and skips the final log line.
                        if (address.Gateway.ContainsKey(family) == false &&
                            family == AddressFamily.InterNetwork &&
                            address.LocalAddress.ContainsKey(family) &&
                            _ipv4.Match(address.LocalAddress[family].ToString()).Success == false)
                        {
                            return;
                        }

                        if (address.Gateway.ContainsKey(family) &&
                            address.LocalAddress.ContainsKey(family))
                        {
                            if (await Init(address.Gateway[family]))
                            {
                                // UPnP Enabled?
                                if (await IsOpen(address.LocalAddress[family], port) == false)
                                {
                                    // A port that IsOpen cannot find for this address is logged
                                    // and skipped, not treated as an error.
                                    LogWriter.Instance.Out("UPnP:DeletePortMapping not open:" + port.ToString(),
                                        LogWriter.LogLevel.System);
                                    continue;
                                }

                                // The mapping is named only by an empty remote host, the external
                                // port and TCP.
                                if (string.IsNullOrEmpty(
                                    await Exec("DeletePortMapping",
                                        string.Format(CultureInfo.InvariantCulture,
                                            "<u:DeletePortMapping xmlns:u=\"{0}\">\r\n" +
                                            "<NewRemoteHost></NewRemoteHost>\r\n" +
                                            "<NewExternalPort>{1}</NewExternalPort>\r\n" +
                                            "<NewProtocol>{2}</NewProtocol>\r\n" +
                                            "</u:DeletePortMapping>",
                                            _serviceType,
                                            port,
                                            "TCP")
                                        )))
                                {
                                    throw new SocketException();
                                }
                            }
                        }
                    }
                }

                // Written once after all adapters are done, whether or not anything was deleted.
                LogWriter.Instance.Out("UPnP:DeletePortMapping:" + port.ToString(),
                    LogWriter.LogLevel.System);
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("UPnP:DeletePortMapping error:" + e.Message,
                    LogWriter.LogLevel.Error);
                throw;
            }
            catch (WebException we)
            {
                LogWriter.Instance.Out("UPnP:DeletePortMapping error:" + we.Message, LogWriter.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Reads the gateway's mapping table one entry at a time with GetGenericPortMappingEntry,
        /// starting at index 0. It returns true on the first entry that matches, and false once the
        /// gateway answers HTTP 500, which ends the table. Needs a prior successful Init for _uri
        /// and _serviceType.
        /// </summary>
        public async Task<bool> IsOpen(IPAddress address, int port)
        {
            try
            {
                // No upper bound: the loop ends only by a return or an exception.
                for (int index = 0; ; index++)
                {
                    string reply = await Exec("GetGenericPortMappingEntry",
                        string.Format(CultureInfo.InvariantCulture,
                            "<u:GetGenericPortMappingEntry xmlns:u=\"{0}\">\r\n" +
                            "<NewPortMappingIndex>{1}</NewPortMappingIndex>\r\n" +
                            "</u:GetGenericPortMappingEntry>\r\n",
                            _serviceType,
                            index));

                    // An empty reply to an entry request becomes a SocketException, logged and
                    // rethrown below.
                    if (string.IsNullOrEmpty(reply))
                    {
                        throw new SocketException();
                    }

                    XDocument doc = XDocument.Parse(reply);

                    // The response element is looked up in both service namespaces, whichever one
                    // Init chose.
                    string[] searchTypes = new string[]
                        {"urn:schemas-upnp-org:service:WANIPConnection:1", "urn:schemas-upnp-org:service:WANPPPConnection:1"};
                    foreach (string searchType in searchTypes)
                    {
                        XNamespace xmlns = searchType;
                        IEnumerable<XElement> responseEles = doc.Descendants(xmlns + "GetGenericPortMappingEntryResponse");
                        if (responseEles.Count() != 0)
                        {
                            XElement responseEle = responseEles.First();

                            IEnumerable<XElement> addressEles = responseEle.Descendants("NewInternalClient");
                            IEnumerable<XElement> portEles = responseEle.Descendants("NewInternalPort");
                            if (addressEles.Count() == 1 &&
                                portEles.Count() == 1 &&
                                addressEles.First().Value == address.ToString() &&
                                portEles.First().Value == port.ToString())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("UPnP:GetPortMapping error:" + e.Message,
                    LogWriter.LogLevel.Error);
                throw;
            }
            catch (HTTPException he)
            {
                // 500 is read as "no entry at this index" and falls through to return false; any
                // other status is logged and rethrown.
                if (he.StatusCode == 500)
                {
                    // end result 
                }
                else
                {
                    LogWriter.Instance.Out("UPnP:GetPortMapping error:" + he.Message,
                        LogWriter.LogLevel.Error);
                    throw he;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the UPnP device behind one gateway and stores its control URL and service type. It
        /// returns true on success. It returns false when the description lists neither WAN
        /// service, and also on any SocketException: no reply, no LOCATION header, or a failed
        /// description fetch.
        /// </summary>
        private async Task<bool> Init(IPAddress gateway)
        {
            try
            {
                string uriArg = "";

                // Only the Host header text depends on this multicast address; the datagram itself
                // goes straight to the gateway's own address on port 1900.
                if (gateway.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    uriArg = "[FF02::C]";
                }
                else
                {
                    uriArg = "239.255.255.250";
                }

                string req =
                    string.Format(
                        "M-SEARCH * HTTP/1.1\r\n" +
                        "Host:{0}:1900\r\n" + // max 15byte
                        "ST:upnp:rootdevice\r\n" +
                        "Man:\"ssdp:discover\"\r\n" +
                        "MX:3\r\n" +
                        "\r\n",
                        uriArg);

                Socket socket = null;
                string resp = "";

                // The socket's family follows the gateway's, so an IPv6 gateway is searched over
                // an IPv6 socket.
                socket = new Socket(gateway.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                using (socket)
                {
                    IPEndPoint ipe = new IPEndPoint(gateway, 1900);
                    // If no reply arrives within 5000 ms, ReceiveFrom throws a SocketException,
                    // which the catch at the end turns into false.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);

                    byte[] send = Encoding.ASCII.GetBytes(req);
                    socket.SendTo(send, send.Length, SocketFlags.None, ipe);

                    EndPoint ep = null;
                    if (gateway.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        ep = new IPEndPoint(IPAddress.IPv6Any, 0);
                    }
                    else
                    {
                        ep = new IPEndPoint(IPAddress.Any, 0);
                    }

                    byte[] recv = new byte[1024];
                    // Only the first datagram is read, up to 1024 bytes, and the whole buffer is
                    // decoded, so unused bytes end resp as NUL characters.
                    if (socket.ReceiveFrom(recv, ref ep) > 0)
                    {
                        resp = Encoding.ASCII.GetString(recv);
                        
                    }
                    else
                    {
                        resp = null;
                    }
                }

                if (string.IsNullOrEmpty(resp))
                {
                    throw new SocketException();
                }

                string location = null;
                foreach (string line in resp.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (line.ToUpperInvariant().StartsWith("LOCATION", StringComparison.OrdinalIgnoreCase))
                    {
                        location = line.Substring(line.IndexOf(':') + 1);
                        break;
                    }
                }

                if (string.IsNullOrEmpty(location))
                {
                    throw new SocketException();
                }

                string xml = null;
                // Resets the shared client before the GET, so headers and body from an earlier
                // request are not sent.
                _http.Init();
                if (await _http.Execute(location, "GET") == false)
                {
                    throw new SocketException();
                }

                xml = _http.ResData;

                // WANIPConnection is tried before WANPPPConnection; the first one present in the
                // description is used.
                string[] searchTypes = new string[]
                    {"urn:schemas-upnp-org:service:WANIPConnection:1", "urn:schemas-upnp-org:service:WANPPPConnection:1"};                
                foreach (string searchType in searchTypes)
                {
                    int index = xml.IndexOf(searchType, StringComparison.OrdinalIgnoreCase);
                    if (index != -1)
                    {
                        string tmp = xml.Substring(index);
                        // Plain text search: takes the first controlURL element after the service
                        // type text, so the description must list the control URL after the
                        // service type within the same service block.
                        tmp = tmp.Substring(tmp.IndexOf("<controlURL>", StringComparison.OrdinalIgnoreCase) + "<controlURL>".Length);
                        tmp = tmp.Substring(0, tmp.IndexOf("</controlURL>", StringComparison.OrdinalIgnoreCase));

                        _serviceType = searchType;
                        _uri = new Uri(new Uri(location), tmp).AbsoluteUri;

                        LogWriter.Instance.Out("UPnP:Init:" + gateway.ToString(),
                            LogWriter.LogLevel.System);

                        return true;
                    }
                }

                LogWriter.Instance.Out("UPnP:Init error: Nodevices",
                    LogWriter.LogLevel.Error);
                return false;
            }
            catch (SocketException se)
            {
                // Logged at System level rather than Error, because a gateway with no UPnP service
                // is an expected outcome.
                LogWriter.Instance.Out("UPnP:Init error:" + gateway.ToString() + ":" + se.Message,
                    LogWriter.LogLevel.System);
            }

            return false;
        }

        /// <summary>
        /// Wraps a UPnP action body in a SOAP envelope and POSTs it to the control URL set by Init,
        /// returning the response body. A failed transfer becomes a SocketException and any status
        /// other than 200 an HTTPException carrying the code.
        /// </summary>
        private async Task<string> Exec(string methodName, string body)
        {
            string data = string.Format(CultureInfo.InvariantCulture,
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">\r\n" +
                    "<s:Body>\r\n" +
                    "{0}\r\n" +
                    "</s:Body>\r\n" +
                    "</s:Envelope>",
                    body);

            _http.Init();
            // The quotes are part of the header value, for example
            // "urn:schemas-upnp-org:service:WANIPConnection:1#AddPortMapping" sent with its
            // quotes.
            _http.ReqHeader.Add("SOAPAction", string.Format(CultureInfo.InvariantCulture,
                "\"{0}#{1}\"",
                _serviceType,
                methodName));
            _http.ContentType = "text/xml";
            _http.ContentEncoding = "utf-8";
            _http.ReqData = data;

            if (await _http.Execute(_uri, "POST") == false)
            {
                throw new SocketException();
            }

            if (_http.Code != 200)
            {
                throw new HTTPException
                {
                    StatusCode = _http.Code
                };
            }

            return _http.ResData;
        }

        /// <summary>
        /// Allocates one unmanaged buffer, has the OS fill it with linked adapter records, copies
        /// the wanted addresses into managed NetworkInformation objects and frees the buffer in
        /// finally. Every pointer read from the records is valid only until that free, which is why
        /// each address is copied into a new IPAddress.
        /// </summary>
        private List<NetworkInformation> GetAddresses()
        {
            List<NetworkInformation> ret = new List<NetworkInformation>();

            IntPtr buffer = IntPtr.Zero;

            try
            {
                // アドレスを所得する
                UInt32 size = UPnP.WORKING_BUFFER_SIZE;
                buffer = Marshal.AllocHGlobal((int)size);
                // AF_UNSPEC returns both IPv4 and IPv6 data; INCLUDE_GATEWAYS is what fills
                // FirstGatewayAddress, which the public methods need.
                uint result = GetAdaptersAddresses(AF_UNSPEC,
                                                          GAA_FLAG_SKIP_ANYCAST |
                                                          GAA_FLAG_SKIP_MULTICAST |
                                                          GAA_FLAG_SKIP_DNS_SERVER |
                                                          GAA_FLAG_INCLUDE_GATEWAYS,
                                                          IntPtr.Zero,
                                                          buffer,
                                                          ref size);
                // Any non-zero result, including ERROR_BUFFER_OVERFLOW when 15000 bytes are too
                // few, is logged with its code and thrown, so no adapters are returned.
                if (result != 0)
                {
                    LogWriter.Instance.Out("UPnP:GetAdaptersInfo error:" + result.ToString(), LogWriter.LogLevel.Error);
                    throw new SocketException();
                }

                // 先頭のアドレスポインタ
                IntPtr addrptr = buffer;

                // アドレス分ループ
                while (addrptr != IntPtr.Zero)
                {
                    NetworkInformation info = new NetworkInformation();
                    IP_ADAPTER_ADDRESSES addrs = Marshal.PtrToStructure<IP_ADAPTER_ADDRESSES>(addrptr);

                    bool append = true;

                    // An adapter is kept only if it is up, is Ethernet (6) or IEEE 802.11 (71),
                    // and is not a tunnel; a connected Wi-Fi adapter is kept, but a disconnected
                    // Ethernet port or a Teredo interface is dropped.
                    if (addrs.OperStatus != IF_OPER_STATUS.IfOperStatusUp)
                    {
                        append = false;
                    }

                    if (addrs.IfType != IF_TYPE_ETHERNET_CSMACD &&
                        addrs.IfType != 71)
                    {
                        append = false;
                    }

                    if (addrs.TunnelType != 0)
                    {
                        append = false;
                    }

                    if (append)
                    {
                        // ローカルIPアドレス
                        {
                            // Walks the unicast list in OS order; the ContainsKey checks keep only
                            // the first IPv4 and the first IPv6 address, and addresses of any
                            // other family are ignored.
                            IntPtr unucaptr = addrs.FirstUnicastAddress;
                            while (unucaptr != IntPtr.Zero)
                            {
                                IP_ADAPTER_UNICAST_ADDRESS unuca = Marshal.PtrToStructure<IP_ADAPTER_UNICAST_ADDRESS>(unucaptr);

                                // The header is read only for its family; the same pointer is then
                                // read again as the matching sockaddr type.
                                sockaddr sockaddr = Marshal.PtrToStructure<sockaddr>(unuca.Address.lpSockaddr);

                                if (sockaddr.sa_family == AF_INET)
                                {
                                    sockaddr_v4 sockaddr_v4 = Marshal.PtrToStructure<sockaddr_v4>(unuca.Address.lpSockaddr);
                                    if (info.LocalAddress.ContainsKey(System.Net.Sockets.AddressFamily.InterNetwork) == false)
                                    {
                                        info.LocalAddress.Add(System.Net.Sockets.AddressFamily.InterNetwork, new IPAddress(sockaddr_v4.sin_addr.s_b));
                                    }
                                }
                                else if (sockaddr.sa_family == AF_INET6)
                                {
                                    sockaddr_v6 sockaddr_v6 = Marshal.PtrToStructure<sockaddr_v6>(unuca.Address.lpSockaddr);
                                    if (info.LocalAddress.ContainsKey(System.Net.Sockets.AddressFamily.InterNetworkV6) == false)
                                    {
                                        info.LocalAddress.Add(System.Net.Sockets.AddressFamily.InterNetworkV6, new IPAddress(sockaddr_v6.sin6_addr.u));
                                    }
                                }

                                // 次があれば
                                if (unuca.Next == IntPtr.Zero)
                                {
                                    break;
                                }

                                // 次のポインタに
                                unucaptr = unuca.Next;
                            }
                        }

                        // ゲートウェイ
                        {
                            // Gateways are handled the same way: the first IPv4 and the first IPv6
                            // gateway of the adapter are kept.
                            IntPtr gatewaptr = addrs.FirstGatewayAddress;
                            while (gatewaptr != IntPtr.Zero)
                            {
                                IP_ADAPTER_GATEWAY_ADDRESS GatewayAddr = Marshal.PtrToStructure<IP_ADAPTER_GATEWAY_ADDRESS>(gatewaptr);

                                sockaddr sockaddr = Marshal.PtrToStructure<sockaddr>(GatewayAddr.Address.lpSockaddr);
                                if (sockaddr.sa_family == AF_INET)
                                {
                                    sockaddr_v4 sockaddr_v4 = Marshal.PtrToStructure<sockaddr_v4>(GatewayAddr.Address.lpSockaddr);
                                    if (info.Gateway.ContainsKey(System.Net.Sockets.AddressFamily.InterNetwork) == false)
                                    {
                                        info.Gateway.Add(System.Net.Sockets.AddressFamily.InterNetwork, new IPAddress(sockaddr_v4.sin_addr.s_b));
                                    }
                                }
                                else if (sockaddr.sa_family == AF_INET6)
                                {
                                    sockaddr_v6 sockaddr_v6 = Marshal.PtrToStructure<sockaddr_v6>(GatewayAddr.Address.lpSockaddr);
                                    if (info.Gateway.ContainsKey(System.Net.Sockets.AddressFamily.InterNetworkV6) == false)
                                    {
                                        info.Gateway.Add(System.Net.Sockets.AddressFamily.InterNetworkV6, new IPAddress(sockaddr_v6.sin6_addr.u));
                                    }
                                }

                                if (GatewayAddr.Next == IntPtr.Zero)
                                {
                                    break;
                                }

                                gatewaptr = GatewayAddr.Next;
                            }
                        }

                        // A kept adapter is added even with no address or gateway, so callers
                        // check keys before indexing.
                        ret.Add(info);
                    }

                    // 次があれば
                    if (addrs.Next == IntPtr.Zero)
                    {
                        // A zero Next marks the last adapter record in the buffer.
                        break;
                    }

                    // 次のポインタに
                    addrptr = addrs.Next;
                }
            }
            finally
            {
                // メモリ開放
                Marshal.FreeHGlobal(buffer);
            }

            return ret;
        }

        private static Regex _ipv4 = new Regex("(^127\\.0\\.0\\.1)|(^10\\.)|(^172\\.1[6-9]\\.)|(^172\\.2[0-9]\\.)|(^172\\.3[0-1]\\.)|(^192\\.168\\.)");
    }
}
