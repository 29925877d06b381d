/*
 * Event arguments that carry a sequence of Log entries to event handlers.
 */
using System;
using System.Collections.Generic;

namespace PelvoRo.ViewModel
{
    public class LogEventArgs : EventArgs
    {
        public IEnumerable<Log> LogsArg { get; set; }

        public LogEventArgs(IEnumerable<Log> logs)
        {
            // Keeps the given reference as is, including null.
            this.LogsArg = logs;
        }
    }
}
