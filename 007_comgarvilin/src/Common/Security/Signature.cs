/*
 * Holds an RSA key as XML text in Key and signs or verifies data with it. Each call hashes with
 * SHA-256 and loads the key into a fresh RSACryptoServiceProvider. Key may hold a full key pair,
 * as CreateSignature makes, or a public key only, which is enough for Verify and ExtractPublicKey.
 */
using System;
using System.Security.Cryptography;
using com.garvilin.Common.IO;

namespace com.garvilin.Common.Security
{
    public class Signature
    {
        public string Key { get; set; }

        public Signature()
        {
            Key = null;
        }

        public void CreateSignature()
        {
            // Makes a 2048-bit key pair; the stored XML includes the private parts, so this Key
            // can both sign and verify.
            RSACryptoServiceProvider rsap = new RSACryptoServiceProvider(2048);
            string privateKey = rsap.ToXmlString(true);
            Key = privateKey;
        }
        /// <summary>
        /// Extract public key 
        /// </summary>
        /// <returns>XML string</returns>
        public string ExtractPublicKey()
        {
            RSACryptoServiceProvider rsap = new RSACryptoServiceProvider();
            rsap.FromXmlString(Key);
            return rsap.ToXmlString(false);
        }
        /// <summary>
        /// Extract private key
        /// </summary>
        /// <returns>XML string</returns>
        public string ExtractPrivateKey()
        {
            RSACryptoServiceProvider rsap = new RSACryptoServiceProvider();
            rsap.FromXmlString(Key);
            return rsap.ToXmlString(true);
        }
        /// <summary>
        /// Calc signature
        /// </summary>
        /// <param name="plain">Data to sign</param>
        /// <returns>hexdigit string</returns>
        public string Sign(byte[] plain)
        {
            if (Key == null)
            {
                return null;
            }
            RSACryptoServiceProvider rsap = new RSACryptoServiceProvider();
            var sha = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            var hash = sha.ComputeHash(plain);

            rsap.FromXmlString(Key);

            // Signs the precomputed SHA-256 hash with PKCS#1 v1.5 padding; a public-only Key makes
            // this throw CryptographicException.
            var signature = rsap.SignHash(hash, CryptoConfig.MapNameToOID("SHA256"));

            // Bytes become uppercase hex without separators: {0x0A, 0xFF} gives "0A-FF", then
            // "0AFF". A 2048-bit key gives 256 bytes, or 512 characters.
            return BitConverter.ToString(signature).Replace("-","");
        }
        /// <summary>
        /// Verify by the public key
        /// </summary>
        /// <param name="plain">Plain text</param>
        /// <param name="sign">Signature</param>
        /// <returns>true if verified</returns>
        public bool Verify(byte[] plain,string sign)
        {
            if (Key == null)
            {
                return false;
            }
            var rsap = new RSACryptoServiceProvider();
            var sha = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            var hash = sha.ComputeHash(plain);

            rsap.FromXmlString(Key);

            // The hex string is turned back into bytes by BinaryHelper and checked against the
            // hash; a mismatch returns false.
            return rsap.VerifyHash(hash,CryptoConfig.MapNameToOID("SHA256"), BinaryHelper.HexToBinary(sign));
        }
   }

}
