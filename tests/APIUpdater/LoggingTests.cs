/*
 * Checks that the console listener drops levels below its threshold, prints a repeated message
 * only once, and sends errors to stderr and other kept levels to stdout. The console streams are
 * swapped for string writers and restored in finally, so a failing assertion cannot leave them
 * redirected. A recording listener then pins the text of one logging helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using APIUpdater.Framework.Log;
using Xunit;

namespace Tests.APIUpdater
{
    public class LoggingTests
    {
        class Recorder : IAPIUpdaterListener
        {
            public readonly List<string> Lines = new List<string>();
            /// <summary>
            /// Prefixes each line with the level's enum name, which is where "Error: " in the final
            /// assertion comes from.
            /// </summary>
            public void Log(LogLevel level, string message, params object[] args) => Lines.Add(level + ": " + string.Format(message, args));
        }

        [Fact]
        public void ConsoleListenerDropsVerboseLevelsAndRepeats()
        {
            var output = new StringWriter();
            var errors = new StringWriter();
            var (stdout, stderr) = (Console.Out, Console.Error);
            Console.SetOut(output);
            Console.SetError(errors);
            try
            {
                var listener = new ConsoleUpdateListener(LogLevel.Warning, "updater");
                listener.Log(LogLevel.Info, "too verbose");
                listener.Log(LogLevel.Warning, "moved {0}", "A");
                listener.Log(LogLevel.Warning, "moved {0}", "A");
                listener.Log(LogLevel.Warning, "moved {0}", "B");
                listener.Log(LogLevel.Error, "failed");
                // Debug is below the threshold, yet "{1}" with one argument still throws, so the
                // message is formatted before the level is checked.
                Assert.Throws<FormatException>(() => listener.Log(LogLevel.Debug, "{1}", "x"));
                new NullUpdaterListener().Log(LogLevel.Error, "{1}", "x");
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
            // Removing "\r" makes the check independent of the platform's line ending.
            Assert.Equal("[updater] moved A\n[updater] moved B\n", output.ToString().Replace("\r", ""));
            Assert.Equal("[updater] failed\n", errors.ToString().Replace("\r", ""));

            var recorder = new Recorder();
            LoggingService.LogInvalidExpressionInMethodRetargeting(recorder, "go.Sample(clip)", "A.cs (3, 4)", "* A::Sample");
            Assert.Equal("Error: Expression 'go.Sample(clip)' {in A.cs (3, 4)} cannot be replaced [configured as: * A::Sample]", recorder.Lines[0]);
        }
    }
}
