// Stand-in for the iikoFront plugin API (Resto.Front.Api), which no registry serves: only the
// members that the plugin calls, filled in by the host stand-in (stubs/FrontHost).
using System;
using System.IO;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static TerminalLog Log { get; set; }
        public static OperationService Operations { get; set; }
    }

    /// <summary>
    /// The terminal's log: one line an entry, its level and then its message.
    /// </summary>
    public sealed class TerminalLog
    {
        private readonly TextWriter writer;

        public TerminalLog(TextWriter writer)
        {
            this.writer = writer;
        }

        public void Info(string message) => Write("Info", message);

        public void Warn(string message) => Write("Warn", message);

        public void Error(string message) => Write("Error", message);

        public void Error(string message, Exception exception) => Write("Error", $"{message} {exception}");

        private void Write(string level, string message) => writer.WriteLine($"{level}: {message}");
    }

    public sealed class OperationService
    {
        private readonly Terminal terminal;
        private readonly Restaurant restaurant;

        public OperationService(Terminal terminal, Restaurant restaurant)
        {
            this.terminal = terminal;
            this.restaurant = restaurant;
        }

        public Terminal GetHostTerminal() => terminal;

        public Restaurant GetHostRestaurant() => restaurant;
    }

    public sealed record Terminal(Guid Id, string Name);

    public sealed record Restaurant(string Name, string DepartmentCode);
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}
