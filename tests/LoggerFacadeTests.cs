/*
 * Checks that LoggerFacade.SafeWrite appends one line per message whose level is at or below
 * LogTraceLevel in TraceLevel's numbering, and drops the others.
 */
using System.Diagnostics;
using System.IO;
using Talrotro.Api.FavoriteFieldsProxyService.Utils;
using Xunit;

namespace Talrotro.Api.FavoriteFieldsProxyService.Tests
{
    public class LoggerFacadeTests
    {
        [Fact]
        public void AppendsTimestampedLinesAtOrBelowTheTraceLevel()
        {
            string logFile = Path.GetTempFileName();
            LoggerFacade.LogTraceLevel = TraceLevel.Warning;

            LoggerFacade.SafeWrite(TraceLevel.Error, logFile, "first {0}", 1);
            LoggerFacade.SafeWrite(TraceLevel.Warning, logFile, "second");
            // Info (3) is above Warning (2), so this message is not written.
            LoggerFacade.SafeWrite(TraceLevel.Info, logFile, "dropped");

            string[] lines = File.ReadAllLines(logFile);
            File.Delete(logFile);
            Assert.Equal(2, lines.Length);
            // Each line starts with the time as hours, minutes, seconds and milliseconds, then the
            // level in brackets, then the formatted message.
            Assert.Matches(@"^<\d\d:\d\d:\d\d:\d\d\d> \[Error\] first 1$", lines[0]);
            Assert.Matches(@"^<\d\d:\d\d:\d\d:\d\d\d> \[Warning\] second$", lines[1]);
        }
    }
}
