/*
 * Checks that log entries land in a per-day text file under LogFile/<folder>, which Peer.LogText
 * reads back, and that Log and the Global wrappers both write the same " || "-separated layout.
 * Fresh GUIDs in every entry keep text from earlier runs in the same day's file from satisfying
 * the assertions.
 */
using System;
using ARMS;
using Loging;
using Xunit;

namespace ARMS.Tests
{
    public class LogTests
    {
        [Fact]
        public void WriteLogAppendsEntryToTodaysFileUnlessLevelIsAboveSwitch()
        {
            // The same file collects entries from every run on a given day, so only unique text
            // proves that this run wrote it.
            string kept = Guid.NewGuid().ToString(), skipped = Guid.NewGuid().ToString();
            Log log = new Log();
            Assert.True(log.WriteLog("Form", Log.LOG_INFO, "Function", kept, "TEST_LOG"));
            // WriteLog returns true even when the entry is filtered out, so only the file contents
            // show whether the level was above the switch.
            Assert.True(log.WriteLog("Form", Log.LOG_DUBUG, "Function", skipped, "TEST_LOG"));
            string text = Peer.LogText("TEST_LOG");
            // The level is written as its number, so LOG_INFO appears as 2, followed by form,
            // function and message.
            Assert.Contains(" || 2 || Form || Function || " + kept, text);
            Assert.DoesNotContain(skipped, text);
        }

        [Fact]
        public void GlobalErrorLogAndMessageLogWriteThroughLog()
        {
            string message = Guid.NewGuid().ToString();
            Global.MessageLog("Owner", Global.LOG_INFO, "Function", message, "TEST_GLOBAL");
            try { throw new InvalidOperationException("failed " + message); }
            catch (Exception ex) { Global.ErrorLog("Owner", Global.LOG_ERROR, "Thrower", ex, "TEST_GLOBAL"); }
            string text = Peer.LogText("TEST_GLOBAL");
            Assert.Contains(" || 2 || Owner || Function || " + message, text);
            // A regex is used because the exception text before "failed" is not pinned down;
            // LOG_ERROR is written as 4, and the pipes are escaped.
            Assert.Matches(" \\|\\| 4 \\|\\| Owner \\|\\| Thrower \\|\\| .* failed " + message, text);
        }
    }
}
