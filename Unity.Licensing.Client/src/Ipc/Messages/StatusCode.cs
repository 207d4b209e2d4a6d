/*
 * Status codes used in responses and per-item results: the HTTP ones, and the service's own codes
 * above them.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public enum StatusCode
    {
        Ok = 200,
        MultiStatus = 207,
        BadRequest = 400,
        NotFound = 404,
        InternalServerError = 500,
        NotImplemented = 501,
        BadGateway = 502,
        EntitlementResolverEntitlementGroupNoneMatching = 1410
    }
}
