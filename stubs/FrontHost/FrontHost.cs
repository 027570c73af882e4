// Stand-in for the iikoFront terminal: it checks the plugin's licence and, once one is granted,
// loads the plugin the way the terminal does.
using System;
using System.IO;
using System.Reflection;
using Plugin;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;

public static class FrontHost
{
    public static int Main(string[] args)
    {
        var moduleId = typeof(EntryPoint).GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;
        if (!LicenseServer.IsGranted(moduleId))
        {
            Console.WriteLine($"The licence for module {moduleId} is refused: the plugin is not loaded.");
            return 1;
        }
        using (Load(Console.Out, args[0], args[1], args[2]))
        {
            Console.ReadLine();
        }
        return 0;
    }

    /// <summary>
    /// What the terminal does once the licence is granted.
    /// </summary>
    public static EntryPoint Load(TextWriter terminalLog, string terminalName, string restaurantName, string departmentCode)
    {
        PluginContext.Log = new TerminalLog(terminalLog);
        PluginContext.Operations = new OperationService(new Terminal(Guid.NewGuid(), terminalName), new Restaurant(restaurantName, departmentCode));
        return new EntryPoint();
    }
}
