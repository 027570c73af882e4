/*
 * Writes the add-on's start and stop lines through the logger that PluginContext.Initialize sets,
 * so Initialize must run first.
 */
using System;
using System.Collections.Generic;

namespace SailPlayPlugin
{
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // The :l format makes Serilog render these strings without quotes.
            PluginContext.Log.Information("Add-on {ProjectName:l} {ReleaseVersion:l} ({ReleaseType:l}) started.", projectName, releaseVersion, releaseType);
        }

        public static void Stop()
        {
            PluginContext.Log.Information("Add-on stopped.");
        }
    }
}
