using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

// The tests share static state: PluginContext and Serilog's Log.Logger.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class EntryPointTests
    {
        /// <summary>
        /// TerminalLog ends every entry with a newline, so the empty piece after the last one is
        /// dropped.
        /// </summary>
        private static string[] Lines(StringWriter terminalLog)
            => terminalLog.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void StartsAndStopsInOrder()
        {
            var terminalLog = new StringWriter();
            var plugin = FrontHost.Load(terminalLog, "Bar 1", "Main hall", "D-01");
            // Goes through Serilog's static logger, so the expected "Info: Order 7 closed" entry
            // requires Load to have pointed Log.Logger at the terminal log.
            Log.Information("Order {Number} closed", 7);
            plugin.Dispose();

            var lines = Lines(terminalLog);
            Assert.DoesNotContain(lines, line => line.StartsWith("Error"));
            Assert.Contains("Info: Order 7 closed", lines);
            Assert.Contains(lines, line => line.StartsWith("Info: Add-on") && line.Contains("2.0.0.9309") && line.EndsWith("started."));
            var stopped = Array.IndexOf(lines, "Info: Add-on stopped.");
            // "Add-on stopped." must be present and come before "View session shut down."; if that
            // line is missing, the upper bound is -2 and the check fails.
            Assert.InRange(stopped, 0, Array.IndexOf(lines, "Info: View session shut down.") - 1);
            Assert.Equal("Info: Plugin stopped.", lines.Last());
        }

        [Fact]
        public void WarningsReachSentryAsEventsAndInformationAsBreadcrumbs()
        {
            var plugin = FrontHost.Load(TextWriter.Null, "Bar 1", "Main hall", "D-01");
            Log.Information("Shift opened");
            // LastEventId stays Empty until an event is captured, so Empty here means the
            // information entry produced no event.
            var eventAfterInformation = SentrySdk.LastEventId;
            Log.Warning("Printer offline");
            var eventAfterWarning = SentrySdk.LastEventId;
            var breadcrumbs = new List<string>();
            // The scope is read before Dispose, while the SDK is still running.
            SentrySdk.ConfigureScope(scope => breadcrumbs.AddRange(scope.Breadcrumbs.Select(breadcrumb => breadcrumb.Message)));
            plugin.Dispose();

            Assert.Equal(SentryId.Empty, eventAfterInformation);
            Assert.NotEqual(SentryId.Empty, eventAfterWarning);
            Assert.Contains("Shift opened", breadcrumbs);
        }

        [Fact]
        public void StartRefusesTheLicence()
        {
            var console = new StringWriter();
            var standardOut = Console.Out;
            Console.SetOut(console);
            try
            {
                Assert.Equal(1, FrontHost.Main(new[] { "Bar 1", "Main hall", "D-01" }));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave later tests
                // writing to the StringWriter.
                Console.SetOut(standardOut);
            }
            Assert.Contains("module 21016318 is refused", console.ToString());
        }

        [Fact]
        public void IikoSinkMapsLevelsOntoTheTerminalLog()
        {
            var terminalLog = new StringWriter();
            PluginContext.Log = new TerminalLog(terminalLog);
            // The separator always differs from the current culture's: "." gives ",", and ","
            // gives ";". So "Paid 1,5" or "Paid 1;5" shows that the sink uses this format rather
            // than the culture.
            var format = new NumberFormatInfo
            {
                NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ? ";" : ",",
            };
            // The exception is never thrown, so its ToString carries no stack trace and stays on
            // one line, keeping "Error: Failed {error}" a single entry.
            var error = new InvalidOperationException("Printer offline");
            // Verbose lets Debug and Verbose reach the sink, since Serilog's default minimum is
            // Information. Disposing the logger before the assertions ends all writes.
            using (var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink(format).CreateLogger())
            {
                logger.Information("Paid {Sum}", 1.5);
                logger.Error(error, "Failed");
                logger.Error("Failed without exception");
                logger.Warning(error, "Warning");
                logger.Fatal(error, "Fatal");
                logger.Debug("Debug");
                logger.Verbose("Verbose");
            }

            // Only Information and Error keep their own levels, and only Error carries the
            // exception text. Warning, Fatal, Debug and Verbose all become Warn without it.
            Assert.Equal(
                new[]
                {
                    $"Info: Paid 1{format.NumberDecimalSeparator}5",
                    $"Error: Failed {error}",
                    "Error: Failed without exception",
                    "Warn: Warning",
                    "Warn: Fatal",
                    "Warn: Debug",
                    "Warn: Verbose",
                },
                Lines(terminalLog));
        }

        [Fact]
        public void FailedStartIsOnlyLogged()
        {
            var terminalLog = new StringWriter();
            PluginContext.Log = new TerminalLog(terminalLog);
            // With no operation service, the test expects the constructor to log the
            // NullReferenceException as an Error entry instead of throwing it.
            PluginContext.Operations = null;

            var plugin = new EntryPoint();
            plugin.Dispose();

            var lines = Lines(terminalLog);
            Assert.Contains(lines, line => line.StartsWith("Error: ") && line.Contains(nameof(NullReferenceException)));
            Assert.Equal("Info: Plugin stopped.", lines.Last());
        }
    }
}
