using Plugin;
using Serilog;
using Serilog.Core;

namespace SailPlayPlugin
{
    public static class PluginContext
    {
        public static ILogger Log { get; private set; }

        /// <summary>
        /// Called once Serilog is configured, so the add-on's logger writes to its sinks.
        /// </summary>
        public static void Initialize()
        {
            Log = Serilog.Log.ForContext(Constants.SourceContextPropertyName, Consts.PluginName);
        }
    }
}
