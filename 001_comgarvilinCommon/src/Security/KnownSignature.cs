/*
 * Maps an entity name to a Signature holding a built-in public key, so that data from that entity
 * can be checked with Signature.Verify. Only the GarvilinSystem name is known, and any other name
 * yields null.
 */
namespace com.garvilin.Common.Security
{
	/// <summary>
	/// 既知の署名
	/// </summary>
	public class KnownSignature
	{
		//============================================================
		// Constants
		//============================================================
		//============================================================
		// Constants:public
		//============================================================
		public static string GarvilinSystem = "Garvilin System";

		//============================================================
		// Variables
		//============================================================
		//============================================================
		// Variables:public
		//============================================================
		//============================================================
		// Functions
		//============================================================
		//============================================================
		// Functions:public(static)
		//============================================================
		/// <summary>
		/// 公開鍵の取得
		/// </summary>
		/// <param name="entity">エンティティ名</param>
		/// <returns>Signature</returns>
		public static Signature GetPublicKey(string entity)
		{
			// This is plain string equality, which is case-sensitive and ordinal, so "garvilin
			// system" does not match.
			if(entity == GarvilinSystem)
			{
				// A new Signature is built on every call, so a caller that changes its Key does
				// not affect later lookups. The key carries only a modulus and an exponent.
				return new Signature()
				{
					Key = "<RSAKeyValue><Modulus>0Sq/ldXB/dKgnVef0RlqypDgqv/o29kP+0oFrm08aBMZGuAXgZhaA7nb2z6xgfljqmQqIOzIIE+wrTfkK90BbWTqBmNPToE4njtiatah3rwBhwSpTKUXT8XxRYL+SJyBbj9Aax+AvaEvTbEqamJYZLCWSWocOeweLEV5gSqX1y0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>"
				};
			}
			return null;
		}
	}
}
