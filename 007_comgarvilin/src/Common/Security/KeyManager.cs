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

        public async Task Read()
        {
            ConfigReaderXML reader = new ConfigReaderXML();
            try
            {
                using (var cr = await (await PathManager.GetWriteFolder().GetFile(ResourceManager.Instance.GetString("KeyFile"), false)).GetInputReader())
                {
                    reader.Read(this, cr);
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
            }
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
            ConfigWriterXML writer = new ConfigWriterXML();
            SetString("Security", "Key", SignatureInfo.Key);
            SetString("Security", "Name", Name);
            try
            {
                using (StreamWriter outfile = await (await PathManager.GetWriteFolder().GetFile(ResourceManager.Instance.GetString("KeyFile"),true)).GetOutputWriter())
                {
                    writer.Write(this, outfile);
                }
            }
            catch(Exception e)
            {
                LogWriter.Instance.Out("KeyManager:Write:" + e.Message, LogWriter.LogLevel.Error);
                LogWriter.Instance.Out(e.ToString() , LogWriter.LogLevel.Error);
            }
        }

    }
}
