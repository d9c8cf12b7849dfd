/*
 * Runs the checking tool as its own Mono process on the sample data and checks its report of
 * trains that have no ZDA entry.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace ZusiOSBridge.Tests
{
    public class CheckingToolTests
    {
        [Fact]
        public void NamesThePassengerTrainWithoutAnnouncements()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TestZusiOSBridge.exe"));
            start.WorkingDirectory = Sample.Root;
            // Lets Mono find the sample files whatever the case or path separators they are named
            // with.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.StandardOutputEncoding = Encoding.UTF8;
            using (Process tool = Process.Start(start))
            {
                // A key, then end of input, answers the tool's closing prompt so it exits rather
                // than waits.
                tool.StandardInput.Write("x");
                tool.StandardInput.Close();
                // Reading all output before waiting keeps the tool from blocking on a full pipe.
                string output = tool.StandardOutput.ReadToEnd();
                Assert.True(tool.WaitForExit(30000));

                Assert.Contains("Zug ohne ZDA-Eintrag: RB 12399", output);
                Assert.Contains("Gesamt: 1 Züge ohne ZDA-Eintrag gefunden.", output);
                Assert.EndsWith("press any key to exit: " + System.Environment.NewLine, output);
            }
        }
    }
}
