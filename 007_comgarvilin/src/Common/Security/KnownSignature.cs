/*
 * Maps a known entity name to a Signature holding that entity's built-in public key. The key has
 * only a modulus and an exponent, so it can verify but not sign; any other name yields null.
 */
namespace com.garvilin.Common.Security
{
    public  class KnownSignature
    {
        public static string GarvilinSystem = "Garvilin System";

        public static Signature GetPublicKey(string entity)
        {
            if (entity == GarvilinSystem)
            {
                return new Signature
                {
                    Key = @"<RSAKeyValue><Modulus>0Sq/ldXB/dKgnVef0RlqypDgqv/o29kP+0oFrm08aBMZGuAXgZhaA7nb2z6xgfljqmQqIOzIIE+wrTfkK90BbWTqBmNPToE4njtiatah3rwBhwSpTKUXT8XxRYL+SJyBbj9Aax+AvaEvTbEqamJYZLCWSWocOeweLEV5gSqX1y0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>"
                };
            }

            return null;
        }
    }
}
