/*
 * Starts and stops the plugin inside the host. The constructor builds the global Serilog logger,
 * initializes the plugin context and view session, then runs the plugin with a shared subscription
 * stack. Any exception during startup is only written to the host log, so the plugin can be left
 * partly started. Dispose works in reverse: it stops the plugin, pops and disposes each
 * subscription, shuts the view session down, then flushes Serilog. Each teardown step catches its
 * own exceptions, so the later steps still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry.Serilog;
using Serilog;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin, IDisposable
    {
        /// <summary>
        /// Handed to SailPlayPlugin.Plugin.Run. Dispose pops this stack, so items are disposed in
        /// the reverse of the order they were pushed.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            try
            {
                // The logger is built first so that later Serilog calls reach the configured sinks
                // instead of Serilog's default silent logger.
                InitializeComponents();
                ViewSession.Initialize();
                SailPlayPlugin.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlayPlugin.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Events at Information or above, which is Serilog's default minimum, go to the HTTP
            // endpoint, to Sentry and to the host log through IikoSink. In Sentry they become
            // breadcrumbs from Information and events from Warning.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Http(Consts.ElkUrl, queueLimitBytes: null)
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = Consts.SentryDsn;
                    options.SendDefaultPii = true;
                    options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 100; // Set max 100
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;
                    options.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;

                    options.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    options.DefaultTags.Add("SourceName", Consts.SourceName);
                    options.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    options.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions options)
        {
            // This queries the host for the terminal and restaurant, so PluginContext.Operations
            // must be usable while the logger is being configured.
            var terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        public void Dispose()
        {
            try
            {
                SailPlayPlugin.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Buffered events are flushed first. The final message goes straight to the host log
            // rather than through Serilog.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
