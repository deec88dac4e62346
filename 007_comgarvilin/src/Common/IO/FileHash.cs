/*
 * Computes a SHA-256 digest over whatever a File's input stream yields and returns it as hex
 * through BinaryHelper; for a subclass whose stream decrypts, the digest covers the decrypted
 * content.
 */
using System;
using System.Threading.Tasks;
using com.garvilin.Common.Log;
using System.Security.Cryptography;

namespace com.garvilin.Common.IO
{
    public class FileHash
    {
        public async Task<string> GetHash(File file)
        {
            var hasher = SHA256.Create();
            using (var stream = await file.GetInputStream())
            {
                return BinaryHelper.BinaryToHex(hasher.ComputeHash(stream));
            }
        }
  }
}
