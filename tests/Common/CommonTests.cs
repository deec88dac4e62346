/*
 * Checks the common library's services against the static state TestSetup.Init prepares: resource
 * strings, a config written to XML and read back, a file in the write folder, the key manager's
 * stored key and its signing, and the lookup of a known signature's public key. The tests write
 * real files under the write path. They clear what they leave behind, so a later run starts the
 * same way.
 */
using System.IO;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.Util;
using Xunit;

namespace Tests.Common
{
    public class CommonTests
    {
        /// <summary>
        /// Runs TestSetup.Init once, before any test of this class uses the shared statics.
        /// </summary>
        static CommonTests()
        {
            TestSetup.Init();
        }

        [Fact]
        public void ResourceManagerReadsCommonWTStrings()
        {
            Assert.Equal("wr", ResourceManager.Instance.GetString("ReplayExt"));
            // A null second argument gives the same string as the one-argument call.
            Assert.Equal(ResourceManager.Instance.GetString("ReplayExt"), ResourceManager.Instance.GetString("ReplayExt", null));
            // An unknown key gives null, not an exception.
            Assert.Null(ResourceManager.Instance.GetString("NoSuchKey"));
        }

        [Fact]
        public void ConfigRoundTripsThroughXml()
        {
            var config = new Config();
            // The name holds markup characters and quotes, so the XML writer has to escape them
            // and the reader has to restore them for the round trip to hold.
            config.SetString("Player", "Name", "A <b> & \"c\"");
            config.SetInt("UI", "MainX", -12);
            // 0.125 is exact in binary, so it can be compared without a tolerance after passing
            // through text.
            config.SetDouble("UI", "Ratio", 0.125);
            var text = new StringWriter();
            new ConfigWriterXML().Write(config, text);

            var read = new Config();
            new ConfigReaderXML().Read(read, new StringReader(text.ToString()));
            Assert.Equal("A <b> & \"c\"", read.GetString("Player", "Name", null));
            Assert.Equal(-12, read.GetInt("UI", "MainX", 0));
            Assert.Equal(0.125, read.GetDouble("UI", "Ratio", 0));
            // A key that was never set gives back the default passed in, here 7.
            Assert.Equal(7, read.GetInt("UI", "Missing", 7));
        }

        [Fact]
        public async Task FileWrittenInWriteFolderReadsBack()
        {
            var folder = await PathManager.GetWriteFolder().GetFolder("iotest", true);
            var file = await folder.GetFile("a.txt", true);
            using (var w = await file.GetOutputWriter())
            {
                w.Write("hello");
            }
            Assert.True(file.IsExist());
            using (var r = await (await folder.GetFile("a.txt")).GetInputReader())
            {
                Assert.Equal("hello", r.ReadToEnd());
            }
            // Without the second argument, a name that does not exist gives null.
            Assert.Null(await folder.GetFile("none.txt"));
            // Exactly one .txt file may be there, so a file left in iotest by an earlier run would
            // fail this.
            Assert.Single(await folder.GetFiles("*.txt"));
            await file.Delete();
            Assert.False(await folder.IsExist("a.txt"));
        }

        [Fact]
        public async Task KeyManagerKeepsItsKeyAndSigns()
        {
            var keyFile = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("KeyFile"));
            // The key file is removed first, so Read starts with no stored key.
            System.IO.File.Delete(keyFile);
            var manager = new KeyManager();
            await manager.Read();
            manager.Name = "Tester";
            await manager.Write();
            Assert.True(System.IO.File.Exists(keyFile));

            // A second manager reading the same file gets the same key and name, which shows Write
            // stored both.
            var again = new KeyManager();
            await again.Read();
            Assert.Equal(manager.SignatureInfo.Key, again.SignatureInfo.Key);
            Assert.Equal("Tester", again.Name);

            var data = System.Text.Encoding.UTF8.GetBytes("words");
            var sign = again.SignatureInfo.Sign(data);
            // A signature holding only the extracted public key accepts the data that was signed
            // and refuses other data.
            var pub = new Signature { Key = again.SignatureInfo.ExtractPublicKey() };
            Assert.True(pub.Verify(data, sign));
            Assert.False(pub.Verify(System.Text.Encoding.UTF8.GetBytes("other"), sign));

            // A key file that can't be read is not replaced by a new key.
            System.IO.File.WriteAllText(keyFile, "<broken");
            var broken = new KeyManager();
            await broken.Read();
            await broken.Write();
            Assert.Equal("<broken", System.IO.File.ReadAllText(keyFile));
            // Removed so that later tests start with no key file.
            System.IO.File.Delete(keyFile);
        }

        [Fact]
        public void KnownSignatureRefusesAListSignedWithAnotherKey()
        {
            // A freshly created key, which differs from the key the known name stands for.
            var own = new Signature();
            own.CreateSignature();
            var data = System.Text.Encoding.UTF8.GetBytes("Name " + KnownSignature.GarvilinSystem);
            var sign = own.Sign(data);
            Assert.False(KnownSignature.GetPublicKey(KnownSignature.GarvilinSystem).Verify(data, sign));
            // A name that is not known gives no public key.
            Assert.Null(KnownSignature.GetPublicKey("Somebody"));
        }
    }
}
