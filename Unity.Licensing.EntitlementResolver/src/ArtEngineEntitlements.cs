/*
 * Defines the Art Engine editor entitlement identifiers as compile-time constants; their values
 * are copied into each assembly that references them.
 */
namespace Unity.Licensing.EntitlementResolver
{
    public static class ArtEngineEntitlements
    {
        public const string UseArtEngineUi = "com.unity.artengine.editor.ui";
        public const string UseArtEngineTrial = "com.unity.artengine.editor.trial";
        public const string UseArtEngineBatch = "com.unity.artengine.editor.batch";
        public const string UseArtEngineOffline = "com.unity.artengine.editor.offline";
    }
}
