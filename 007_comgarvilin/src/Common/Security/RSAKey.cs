/*
 * Converts RSA keys between the XML RSAKeyValue text form and RSAParameters, using LINQ to XML and
 * Base64 rather than an RSA provider. Reading requires Modulus and Exponent and takes each private
 * field only if it is present. Writing emits the public fields and, on request, all six private
 * ones. Whitespace is stripped from element text before Base64 decoding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace com.garvilin.Common.Security
{
    public class RSAKey
    {
        /// <summary>
        /// XML形式の RSA 鍵から RSAParameters 構造体を作成する
        /// </summary>
        /// <param name="xmlString">RSA 鍵が記載された XML</param>
        public static RSAParameters FromXmlString(string xmlString)
        {
            // 引数の確認
            if (xmlString == null)
                throw new ArgumentNullException("xmlString");

            RSAParameters rsaParams = new RSAParameters();

            XElement xmlKey = null;

            // The string is loaded as UTF-8 bytes through a stream, and malformed XML throws from
            // XElement.Load. The root element's name is not checked, only its direct children.
            using (MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            {
                xmlKey = XElement.Load(memStream);
            }

            // 必要な情報が記載された XML かどうか確認
            string modulus = (string)xmlKey.Element("Modulus");
            if (modulus == null)
                throw new CryptographicException();

            // Stored XML may wrap or indent element text, so whitespace is removed before
            // decoding; "QU JD\n" becomes "QUJD".
            rsaParams.Modulus = Convert.FromBase64String(DiscardWhiteSpaces(modulus, 0, modulus.Length));

            // 必要な情報が記載された XML かどうか確認
            string exponent = (string)xmlKey.Element("Exponent");
            if (exponent == null)
                throw new CryptographicException();

            rsaParams.Exponent = Convert.FromBase64String(DiscardWhiteSpaces(exponent, 0, exponent.Length));

            // Private fields are filled independently, so a key with only some of them yields
            // RSAParameters with the rest left null.
            string p = (string)xmlKey.Element("P");
            if (p != null)
            {
                // 情報があれば格納
                rsaParams.P = Convert.FromBase64String(DiscardWhiteSpaces(p, 0, p.Length));
            }

            string q = (string)xmlKey.Element("Q");
            if (q != null)
            {
                // 情報があれば格納
                rsaParams.Q = Convert.FromBase64String(DiscardWhiteSpaces(q, 0, q.Length));
            }

            string dp = (string)xmlKey.Element("DP");
            if (dp != null)
            {
                // 情報があれば格納
                rsaParams.DP = Convert.FromBase64String(DiscardWhiteSpaces(dp, 0, dp.Length));
            }

            string dq = (string)xmlKey.Element("DQ");
            if (dq != null)
            {
                // 情報があれば格納
                rsaParams.DQ = Convert.FromBase64String(DiscardWhiteSpaces(dq, 0, dq.Length));
            }

            string inverseQ = (string)xmlKey.Element("InverseQ");
            if (inverseQ != null)
            {
                // 情報があれば格納
                rsaParams.InverseQ = Convert.FromBase64String(DiscardWhiteSpaces(inverseQ, 0, inverseQ.Length));
            }

            string d = (string)xmlKey.Element("D");
            if (d != null)
            {
                // 情報があれば格納
                rsaParams.D = Convert.FromBase64String(DiscardWhiteSpaces(d, 0, d.Length));
            }

            // 読み込んだ情報から RSAParameters を作成して返す
            return rsaParams;
        }

        /// <summary>
        /// RSAParameters 構造体から XMLの RSA 鍵の XML を作成する
        /// </summary>
        /// <param name="rsaParams">RSAParameters 構造体</param>
        /// <param name="includePrivateParameters">秘密鍵の情報を含めるかどうか</param>
        /// <returns>RSA 鍵の XML</returns>
        public static string ToXmlString(RSAParameters rsaParams, bool includePrivateParameters)
        {
            // With includePrivateParameters true, every private field must be set, because
            // Convert.ToBase64String throws ArgumentNullException on a null array, as in a
            // public-only RSAParameters.
            StringBuilder sb = new StringBuilder();

            sb.Append("<RSAKeyValue>");

            // 公開鍵の情報を必ず出力
            sb.Append("<Modulus>" + Convert.ToBase64String(rsaParams.Modulus) + "</Modulus>");
            sb.Append("<Exponent>" + Convert.ToBase64String(rsaParams.Exponent) + "</Exponent>");

            // パラメータが指定されていれば秘密鍵の情報も出力
            if (includePrivateParameters)
            {
                sb.Append("<P>" + Convert.ToBase64String(rsaParams.P) + "</P>");
                sb.Append("<Q>" + Convert.ToBase64String(rsaParams.Q) + "</Q>");
                sb.Append("<DP>" + Convert.ToBase64String(rsaParams.DP) + "</DP>");
                sb.Append("<DQ>" + Convert.ToBase64String(rsaParams.DQ) + "</DQ>");
                sb.Append("<InverseQ>" + Convert.ToBase64String(rsaParams.InverseQ) + "</InverseQ>");
                sb.Append("<D>" + Convert.ToBase64String(rsaParams.D) + "</D>");

            }
            sb.Append("</RSAKeyValue>");

            // FromXmlString reads elements by name, so this output reads back into the same
            // parameters.
            return sb.ToString();
        }
        /// <summary>
        /// Uses two passes: the first counts whitespace in the range so the result array is sized
        /// exactly, and the second copies the remaining characters in order. With offset 0 and
        /// count 6, "QU JD\n" counts 2 and yields the 4 characters "QUJD". Callers here always pass
        /// the whole string.
        /// </summary>
        private static string DiscardWhiteSpaces(string inputBuffer, int inputOffset, int inputCount)
        {
            int iCount = 0;
            for (int iCtr = 0; iCtr < inputCount; iCtr++)
                if (Char.IsWhiteSpace(inputBuffer[inputOffset + iCtr]))
                    iCount++;

            char[] rgChars = new char[inputCount - iCount];
            iCount = 0;
            for (int iCtr = 0; iCtr < inputCount; iCtr++)
                if (!Char.IsWhiteSpace(inputBuffer[inputOffset + iCtr]))
                    rgChars[iCount++] = inputBuffer[inputOffset + iCtr];
            return new string(rgChars);
        }

    }
}
