/*
 * Subclass of File that encrypts on write and decrypts on read with AES in CBC mode and PKCS#7
 * padding, by wrapping the base streams in CryptoStream. Readers, writers, FileHash and any other
 * user of the virtual stream methods therefore see plaintext. Size is not overridden, so it
 * reports the encrypted length on disk.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace com.garvilin.Common.IO
{
    public class FileS:File
    {
        private Aes _p;
        public FileS(string filepath, byte[] k) :base(filepath)
        {
            _p = System.Security.Cryptography.Aes.Create();
            _p.BlockSize = 128;     // AESのBlockサイズは，128bit
            _p.KeySize = 256;        // Keyのサイズは256bit
            _p.Mode = System.Security.Cryptography.CipherMode.CBC; //暗号利用モード：CBC
            _p.Padding = System.Security.Cryptography.PaddingMode.PKCS7; //パディング方法は，PKCS#7
            _p.IV = new byte[16]; //Aesは初期ベクトル必要（通称，IV）．初期ベクトルは，128bit．
            // 本来は、適当に初期化したものを用いるべきだが、
            for (var i = 0; i < 16; i++)
            {
                _p.IV[i] = (byte)i;
            }
            // The caller supplies the key bytes; data can only be read back with the same key it
            // was written with.
            _p.Key = k; //256bitで初期化されたAESのKey
        }
        public override async Task<System.IO.Stream> GetInputStream()
        {
            return await Task.FromResult<System.IO.Stream>(new CryptoStream(await base.GetInputStream(), _p.CreateDecryptor(), CryptoStreamMode.Read));
        }
        public override async Task<System.IO.Stream> GetOutputStream(bool append=false)
        {
            // The final padded block is written only when the CryptoStream is disposed, so callers
            // must dispose the stream or the writer built on it.
            return await Task.FromResult<System.IO.Stream>(new CryptoStream(await base.GetOutputStream(append), _p.CreateEncryptor(), CryptoStreamMode.Write));
        }
    }
}
