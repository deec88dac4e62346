namespace com.garvilin.Common.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("com.garvilin.Common.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AddTips {
            get {
                return ResourceManager.GetString("AddTips", resourceCulture);
            }
        }
        
        public static string ClosableTab_Close {
            get {
                return ResourceManager.GetString("ClosableTab_Close", resourceCulture);
            }
        }
        
        public static string DeleteTips {
            get {
                return ResourceManager.GetString("DeleteTips", resourceCulture);
            }
        }
        
        public static string KeyFile {
            get {
                return ResourceManager.GetString("KeyFile", resourceCulture);
            }
        }
        
        public static string MessagePanel_ButtonCancel {
            get {
                return ResourceManager.GetString("MessagePanel_ButtonCancel", resourceCulture);
            }
        }
        
        public static string MessagePanel_ButtonNo {
            get {
                return ResourceManager.GetString("MessagePanel_ButtonNo", resourceCulture);
            }
        }
        
        public static string MessagePanel_ButtonOK {
            get {
                return ResourceManager.GetString("MessagePanel_ButtonOK", resourceCulture);
            }
        }
        
        public static string MessagePanel_ButtonYes {
            get {
                return ResourceManager.GetString("MessagePanel_ButtonYes", resourceCulture);
            }
        }
        
        public static string MIDIIn_OpenError {
            get {
                return ResourceManager.GetString("MIDIIn_OpenError", resourceCulture);
            }
        }
        
        public static string MIDIOut_OpenError {
            get {
                return ResourceManager.GetString("MIDIOut_OpenError", resourceCulture);
            }
        }
        
        public static string MusicNo_Title {
            get {
                return ResourceManager.GetString("MusicNo_Title", resourceCulture);
            }
        }
        
        public static string MusicReader_FormatError {
            get {
                return ResourceManager.GetString("MusicReader_FormatError", resourceCulture);
            }
        }
        
        public static string MusicReader_NotSupport {
            get {
                return ResourceManager.GetString("MusicReader_NotSupport", resourceCulture);
            }
        }
        
        public static string PluginLoader_LoadError {
            get {
                return ResourceManager.GetString("PluginLoader_LoadError", resourceCulture);
            }
        }
        
        public static string ProxyAuth_ButtonCancel {
            get {
                return ResourceManager.GetString("ProxyAuth_ButtonCancel", resourceCulture);
            }
        }
        
        public static string ProxyAuth_ButtonOK {
            get {
                return ResourceManager.GetString("ProxyAuth_ButtonOK", resourceCulture);
            }
        }
        
        public static string ProxyAuth_ProxyID {
            get {
                return ResourceManager.GetString("ProxyAuth_ProxyID", resourceCulture);
            }
        }
        
        public static string ProxyAuth_ProxyPassword {
            get {
                return ResourceManager.GetString("ProxyAuth_ProxyPassword", resourceCulture);
            }
        }
        
        public static string SearchBox_Search {
            get {
                return ResourceManager.GetString("SearchBox_Search", resourceCulture);
            }
        }
        
        public static string TcpClient_Disconnected {
            get {
                return ResourceManager.GetString("TcpClient_Disconnected", resourceCulture);
            }
        }
        
        public static string TcpClient_NoNetwork {
            get {
                return ResourceManager.GetString("TcpClient_NoNetwork", resourceCulture);
            }
        }
        
        public static string TcpServer_AddressUse {
            get {
                return ResourceManager.GetString("TcpServer_AddressUse", resourceCulture);
            }
        }
        
        public static string TcpServer_Network {
            get {
                return ResourceManager.GetString("TcpServer_Network", resourceCulture);
            }
        }
        
        public static string TcpServer_NoNetwork {
            get {
                return ResourceManager.GetString("TcpServer_NoNetwork", resourceCulture);
            }
        }
    }
}
