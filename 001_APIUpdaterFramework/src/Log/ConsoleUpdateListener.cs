/*
 * Writes log messages that pass a level threshold to the console, sending errors to standard error
 * and dropping messages already written.
 */
using System;
using System.Collections.Generic;

namespace APIUpdater.Framework.Log
{
    /// <summary>
    /// Simple listener that logs to the console.
    /// </summary>
    public class ConsoleUpdateListener : IAPIUpdaterListener
    {
        private readonly LogLevel thresholdLevel;
        private readonly string prefix;
        /// <summary>
        /// Keyed by the hash code of the formatted text, each entry holds the lengths seen with
        /// that hash. A message counts as a repeat when both its hash and its length match an
        /// earlier one.
        /// </summary>
        private readonly IDictionary<int, List<int>> messages = new Dictionary<int, List<int>>();

        public ConsoleUpdateListener(LogLevel thresholdLevel, string prefix)
        {
            this.thresholdLevel = thresholdLevel;
            this.prefix = prefix;
        }

        public void Log(LogLevel level, string message, params object[] args)
        {
            var formattedMessage = string.Format(message, args);
            // Because of the ||, AlreadyLogged runs only for messages that pass the threshold, so
            // dropped messages are not remembered.
            if (level > thresholdLevel || AlreadyLogged(formattedMessage))
                return;

            var output = level == LogLevel.Error ? Console.Error : Console.Out;
            output.WriteLine("[{0}] {1}", prefix, formattedMessage);
        }

        private bool AlreadyLogged(string message)
        {
            var key = message.GetHashCode();

            if (!messages.ContainsKey(key))
            {
                messages[key] = new List<int>() { message.Length };
                return false;
            }
            else
            {
                var lengths = messages[key];
                if (!lengths.Contains(message.Length))
                {
                    lengths.Add(message.Length);
                    return false;
                }
                else return true;
            }

        }

    }
}
