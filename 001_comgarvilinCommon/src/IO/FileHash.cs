/*
 * Computes a file's SHA-256 over the stream from GetInputStreamNoAsync and returns it as hex, so a
 * FileS is hashed over its decrypted content.
 */
namespace com.garvilin.Common.IO
{
    using System.Security.Cryptography;

    // SHA256
    public class FileHash
    {
        public string GetHash(File file)
        {
            SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();
            using (var stream = file.GetInputStreamNoAsync())
            {
                return BinaryHelper.BinaryToHex(sha256.ComputeHash(stream));
            }
        }
    }
}
