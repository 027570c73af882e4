/*
 * Compile-time settings that the entry point passes to the license attribute, the plugin run call,
 * logger properties and the HTTP and Sentry sinks.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://YOUR_SENTRY_PUBLIC_KEY@sentry.example/0";
        public const string ElkUrl = "https://logs.elk.example";
        public const string ReleaseVersion = "2.0.0.9309";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}
