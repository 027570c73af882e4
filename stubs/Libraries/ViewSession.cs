// Stand-in for Awesome.Iiko.ViewSession, which no registry serves: it only writes its start and
// shutdown to the log, so their order shows in the terminal's log.
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize() => Log.Information("View session started.");

        public static void Shutdown() => Log.Information("View session shut down.");
    }
}
