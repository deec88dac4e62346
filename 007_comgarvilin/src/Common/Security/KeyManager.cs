/*
 * Holds this program's RSA signing key and a name as a process-wide singleton, backed by an XML
 * config file in the write folder. Read loads that file into the inherited Config values, then
 * takes the key from Security/Key, or generates a new key pair if that entry is empty. Write
 * stores Key and Name back and replaces the key file through a temporary copy. Read should run
 * before Write, since Write saves whatever SignatureInfo and Name currently hold.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;

namespace com.garvilin.Common.Security
{
    public class KeyManager : Config
    {
        public static KeyManager Instance { get; private set; }

        public Signature SignatureInfo { get; private set; } 
        public string Name { get; set; }

        static KeyManager()
        {
            Instance = new KeyManager();
        }

        public KeyManager()
        {
            SignatureInfo = new Signature();
        }

        // Set when a stored key file could not be read, so Write never replaces it with a new key.
        private bool _readFailed;

        public async Task Read()
        {
            ConfigReaderXML reader = new ConfigReaderXML();
            try
            {
                // GetFile with create false returns null for a missing key file rather than
                // throwing.
                var keyFile = await PathManager.GetWriteFolder().GetFile(ResourceManager.Instance.GetString("KeyFile"), false);
                // No key file yet: a key is created below.
                if (keyFile != null)
                {
                    using (var cr = await keyFile.GetInputReader())
                    {
                        reader.Read(this, cr);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                //created first
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("KeyManager:Read:" + e.Message, LogWriter.LogLevel.Error);
                LogWriter.Instance.Out(e.ToString() , LogWriter.LogLevel.Error);
                _readFailed = true;
            }
            // This also runs after a failed read, so a new key may be generated for the session,
            // but Write will then refuse to save it.
            string key = GetString("Security", "Key", "");
            if (string.IsNullOrEmpty(key))
            {
                SignatureInfo.CreateSignature();
            }
            else
            {
                SignatureInfo.Key = key;
            }
            Name = GetString("Security", "Name", "");
        }
        public async Task Write()
        {
            if (_readFailed)
            {
                return;
            }
            ConfigWriterXML writer = new ConfigWriterXML();
            SetString("Security", "Key", SignatureInfo.Key);
            SetString("Security", "Name", Name);
            try
            {
                // Written to a temporary file first, so a failed write leaves the key file as it was.
                var folder = PathManager.GetWriteFolder();
                var tempFile = await folder.GetFile(ResourceManager.Instance.GetString("KeyFile") + ".tmp", true);
                using (StreamWriter outfile = await tempFile.GetOutputWriter())
                {
                    writer.Write(this, outfile);
                }
                // Copy overwrites an existing key file; Delete then removes the temporary file,
                // which it can do because that File has no FileID.
                tempFile.Copy(Path.Combine(folder.PathName, ResourceManager.Instance.GetString("KeyFile")));
                await tempFile.Delete();
            }
            catch(Exception e)
            {
                LogWriter.Instance.Out("KeyManager:Write:" + e.Message, LogWriter.LogLevel.Error);
                LogWriter.Instance.Out(e.ToString() , LogWriter.LogLevel.Error);
            }
        }

    }
}
