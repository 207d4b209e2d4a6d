/*
 * One entitlement that a group grants, named by its identifier.
 */
namespace Unity.Licensing.EntitlementResolver.License
{
    public class Entitlement
    {
        public Entitlement(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }
}
