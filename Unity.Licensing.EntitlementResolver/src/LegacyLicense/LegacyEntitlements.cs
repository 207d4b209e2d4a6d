/*
 * Lists the entitlement identifiers for legacy licences as string constants: editor modes and
 * features, legacy flags, build targets, and watermark and time-limit settings. Identifiers nest
 * by dot-separated segments, so a pro target extends its base target, as with android and
 * android.pro. Being const, the values are compiled into referencing assemblies.
 */
namespace Unity.Licensing.EntitlementResolver.LegacyLicense
{
    public static class LegacyEntitlements
    {
        public const string UseEditor = "com.unity.editor";
        public const string UseEditorUi = "com.unity.editor.ui";
        public const string UseEditorHeadless = "com.unity.editor.headless";
        public const string UseClusterRendering = "com.unity.editor.cluster";
        public const string UseDarkSkin = "com.unity.editor.dark-skin";
        public const string DisableEditorAnalytics = "com.unity.editor.disable-editor-analytics";
        public const string DisableSplashScreen = "com.unity.editor.disable-splash-screen";

        /// <summary>
        /// These legacy flags share the editor.legacy prefix, which sets them apart from the editor
        /// identifiers above.
        /// </summary>
        public const string UseLegacyEmbeddedFlag = "com.unity.editor.legacy.embedded";
        public const string UseLegacyProFlag = "com.unity.editor.legacy.pro";
        public const string UseLegacyTeamLicense = "com.unity.editor.legacy.team-license";

        /// <summary>
        /// Constant names do not always match the identifier segment: BuildForWinRtPro maps to
        /// uwp.pro, beside BuildForUwp's uwp.
        /// </summary>
        public const string BuildForAndroid = "com.unity.editor.platforms.android";
        public const string BuildForAndroidPro = "com.unity.editor.platforms.android.pro";
        public const string BuildForiOS = "com.unity.editor.platforms.ios";
        public const string BuildForiOSPro = "com.unity.editor.platforms.ios.pro";
        public const string BuildForNintendo3Ds = "com.unity.editor.platforms.nintendo3ds";
        public const string BuildForPS4 = "com.unity.editor.platforms.ps4";
        public const string BuildForUwp = "com.unity.editor.platforms.uwp";
        public const string BuildForWinRtPro = "com.unity.editor.platforms.uwp.pro";
        public const string BuildForVita = "com.unity.editor.platforms.vita";
        public const string BuildForXboxOne = "com.unity.editor.platforms.xboxone";
        public const string BuildForPzazz = "com.unity.editor.platforms.pzazz";

        /// <summary>
        /// The first four share the watermarks prefix: one disables watermarking, and the others
        /// select an education, prototyping or trial mark. The time-limited entry has no such
        /// prefix.
        /// </summary>
        public const string DisableWatermarking = "com.unity.editor.watermarks.disable";
        public const string UseEduWatermark = "com.unity.editor.watermarks.edu";
        public const string UsePrototypingWatermark = "com.unity.editor.watermarks.prototyping";
        public const string UseTrialWatermark = "com.unity.editor.watermarks.trial";
        public const string UseTimeLimitedLicense = "com.unity.editor.time-limited-license";

        /// <summary>
        /// This is the only constant in the class outside the com.unity.editor prefix.
        /// </summary>
        public const string UseUnityForSmallThings = "com.unity.tiny";
    }
}
