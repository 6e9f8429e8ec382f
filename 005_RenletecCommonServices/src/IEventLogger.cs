/*
 * Contract for writing entries to a named event source, with an optional category, and disposable
 * as a whole.
 */
using System;
using System.Diagnostics;

namespace Renletec.Common.Services
{
    public interface IEventLogger : IDisposable
    {
        void LogEvent(string source, EventLogEntryType eventType, long eventId, int categoryId, params object[] args);
        void LogEvent(string source, EventLogEntryType eventType, long eventId, params object[] args);
    }
}
