// Stands in for log4net.LogHelper, the logging helper SK98's MB_NormallyViewModel calls (not part of
// the log4net package): it writes the message to a TraceSource named for the program.
using System.Diagnostics;

namespace log4net
{
    public static class LogHelper
    {
        public static class LoggerRepository
        {
            public static readonly TraceSource Logger = new TraceSource("RenraDex", SourceLevels.Information);
        }

        public static void WriteInfo(TraceSource logger, string message)
        {
            logger.TraceInformation(message);
        }
    }
}
