/*
 * File subclass whose synchronous streams pass through AES in CBC mode with PKCS7 padding: data
 * written through GetOutputStreamNoAsync is stored encrypted, and GetInputStreamNoAsync reads it
 * back decrypted with the same key. The Task-based streams and the readers and writers inherited
 * from File are not overridden and handle the raw file bytes.
 */
namespace com.garvilin.Common.IO
{
    using System.IO;
    using System.Security.Cryptography;

    // 暗号化できるファイル
    public class FileS : File
    {
        private AesCryptoServiceProvider _p;

        public FileS(string filepath, byte[] k) : base(filepath)
        {
            _p = new AesCryptoServiceProvider();
            _p.BlockSize = 128;
            _p.KeySize = 256;
            _p.Mode = CipherMode.CBC;
            _p.Padding = PaddingMode.PKCS7;
            _p.IV = new byte[16]; for (int i = 0; i < 16; i++) { _p.IV[i] = (byte)i; }
            _p.Key = k;
        }

        // 暗号化している入力ストリームの取得
        public override System.IO.Stream GetInputStreamNoAsync()
        {
            return new CryptoStream(System.IO.File.Open(this.Name, FileMode.Open, FileAccess.Read), _p.CreateDecryptor(), CryptoStreamMode.Read);
        }

        // 暗号化している出力ストリームの取得
        public override System.IO.Stream GetOutputStreamNoAsync()
        {
            // FileMode.Create creates the file or truncates an existing one.
            return new CryptoStream(System.IO.File.Open(this.Name, FileMode.Create, FileAccess.Write), _p.CreateEncryptor(), CryptoStreamMode.Write);
        }
    }
}
