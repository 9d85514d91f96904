/*
 * Tests run the built startbg.dll through the dotnet host and check its exit code, its standard
 * error and the marker files that the launched commands create. Run writes the appSettings file
 * beside the dll and waits for startbg to exit. WaitFor then polls for the child's output file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace startbg
{
    // Runs the built startbg.dll as its users do, with a settings file written beside it.
    public class ProgramTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test case, so each test gets its own directory.
        /// The space in the name makes every path argument contain a space.
        /// </summary>
        string dir = Directory.CreateTempSubdirectory("start bg").FullName;

        static Process Run(string settings, params string[] args)
        {
            // The file is rewritten on every call, so settings from earlier runs don't carry over.
            // An empty string gives an empty appSettings.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "startbg.dll.config"),
                "<configuration><appSettings>" + settings + "</appSettings></configuration>");
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardError = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "startbg.dll"));
            foreach (string arg in args) info.ArgumentList.Add(arg);
            Process process = Process.Start(info);
            // Fails the test if startbg has not exited within 30 seconds.
            Assert.True(process.WaitForExit(30000));
            return process;
        }

        static void WaitFor(string path)
        {
            // Polls every 100 ms, up to 300 times, which is about 30 seconds.
            for (int i = 0; i < 300 && !File.Exists(path); i++) Thread.Sleep(100);
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void LaunchesWithArgumentsAndDoesNotWait()
        {
            string gate = Path.Combine(dir, "gate"), done = Path.Combine(dir, "done");
            // The child blocks until gate exists, so a zero exit here shows that startbg returned
            // without waiting for it. Inside the script, $0 is gate and $1 is done.
            Assert.Equal(0, Run("", "sh", "-c", "while [ ! -e \"$0\" ]; do sleep 0.1; done; touch \"$1\"", gate, done).ExitCode);
            Assert.False(File.Exists(done));
            File.WriteAllText(gate, "");
            WaitFor(done);
        }

        [Fact]
        public void NoArgumentFails()
        {
            Process process = Run("");
            Assert.NotEqual(0, process.ExitCode);
            Assert.Contains("First argument must be the executable to launch.", process.StandardError.ReadToEnd());
        }

        [Theory]
        [InlineData("WindowStyle", "hidden", true)]
        [InlineData("RedirectStandardOutput", "true", true)]
        [InlineData("WindowStyle", "Tiny", false)]
        [InlineData("RedirectStandardError", "yes", false)]
        public void AppliesSettings(string key, string value, bool starts)
        {
            string done = Path.Combine(dir, "done");
            Process process = Run("<add key=\"" + key + "\" value=\"" + value + "\"/>", "touch", done);
            // An unknown WindowStyle or a non-boolean value gives a nonzero exit, and touch never
            // creates done.
            Assert.Equal(starts, process.ExitCode == 0);
            if (starts) WaitFor(done);
            else Assert.False(File.Exists(done));
        }
    }
}
