/*
 * Writes an informational message to the Windows Application event log under a fixed source name.
 */
using System.Diagnostics;

namespace PyramidCRMConnect
{
    class ApplicationLog
    {
        public static void WriteEntry(string message)
        {
            string source = "Pyramid CRM Connect";
            string logName = "Application";

            // The source is registered on first use, and only when it does not exist yet.
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, logName);

            using (EventLog eventLog = new EventLog(logName))
            {
                eventLog.Source = source;
                eventLog.WriteEntry(message, EventLogEntryType.Information);
            }
        }
    }
}
