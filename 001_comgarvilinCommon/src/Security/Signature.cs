/*
 * Holds an RSA key as XML text and uses it to create and check SHA-256 signatures. CreateSignature
 * fills Key with a freshly generated pair. Sign and Verify each load Key into a new provider on
 * every call, and both treat a null Key as having no key. Signatures travel as hex strings: Sign
 * emits them and Verify parses them back through BinaryHelper.HexToBinary.
 */
using System;
using System.Security.Cryptography;
using com.garvilin.Common.IO;

namespace com.garvilin.Common.Security
{
	public class Signature
	{
		//============================================================
		// Variables
		//============================================================
		//============================================================
		// Variables:public
		//============================================================
		// Key
		public string Key {get; set;}

		//============================================================
		// Functions
		//============================================================
		//============================================================
		// Functions:public
		//============================================================
		/// <summary>
		/// constructor
		/// </summary>
		public Signature()
		{
			Key = null;
		}

		/// <summary>
		/// キーの作成
		/// </summary>
		public void CreateSignature()
		{
			RSACryptoServiceProvider rsbCryptoServiceProvider = new RSACryptoServiceProvider();
			// ToXmlString(true) includes the private parameters, so this Key can both sign and
			// verify.
			Key = rsbCryptoServiceProvider.ToXmlString(true);
		}

		/// <summary>
		/// 公開鍵を取得
		/// </summary>
		/// <returns>公開鍵</returns>
		public string ExtractPublicKey()
		{
			// 新しい鍵を作って、パラメータを生成
			var rsa = new RSACryptoServiceProvider();
			rsa.FromXmlString(Key);
			// 公開鍵を取得
			return rsa.ToXmlString(false);
		}

		/// <summary>
		/// 秘密鍵を取得
		/// </summary>
		/// <returns>秘密鍵</returns>
		public string ExtractPrivateKey()
		{
			// 新しい鍵を作って、パラメータを生成
			var rsa = new RSACryptoServiceProvider();
			// If Key holds only public parameters, ToXmlString(true) fails with a
			// CryptographicException.
			rsa.FromXmlString(Key);
			// 秘密鍵を取得
			return rsa.ToXmlString(true);
		}

		/// <summary>
		/// 署名の作成
		/// </summary>
		/// <param name="plain">署名対象データ</param>
		/// <returns>署名</returns>
		public string Sign(byte[] plain)
		{
			if(Key == null)
			{
				return null;
			}

			// 署名クラス
			var rsa = new RSACryptoServiceProvider();

			// ハッシュ化アルゴリズム
			var sha = new SHA256CryptoServiceProvider();

			// データをハッシュ
			var hash = sha.ComputeHash(plain);

			// 署名
			rsa.FromXmlString(Key);
			// BitConverter gives dash-separated uppercase pairs, and removing the dashes turns the
			// bytes 0x0A,0xFF into "0AFF", two characters per byte.
			return BitConverter.ToString(rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA256"))).Replace("-", "");
		}

		/// <summary>
		/// 署名の確認
		/// </summary>
		/// <param name="plain">署名対象データ</param>
		/// <param name="sign">署名</param>
		/// <returns>署名が確認できたか</returns>
		public bool Verify(byte[] plain, string sign)
		{
			if(Key == null)
			{
				return false;
			}

			// 署名クラス
			var rsa = new RSACryptoServiceProvider();

			// ハッシュ化アルゴリズム
			var sha = new SHA256CryptoServiceProvider();

			// データをハッシュ
			var hash = sha.ComputeHash(plain);

			// 署名確認
			rsa.FromXmlString(Key);
			// A public-only key is enough here, such as the one KnownSignature returns.
			return rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA256"), BinaryHelper.HexToBinary(sign));
		}
	}
}
