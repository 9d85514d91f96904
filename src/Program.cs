using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Configuration;

namespace startbg
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("First argument must be the executable to launch.");
            }

            string executable = args[0];

            // Configure process
            ProcessStartInfo procInfo = new ProcessStartInfo();
            string windowStyle = ConfigurationManager.AppSettings.Get("WindowStyle");
            if (windowStyle != null)
            {
                // Matching ignores case, so "hidden" and "Hidden" both work. A name that is not a
                // ProcessWindowStyle member throws and nothing is started.
                procInfo.WindowStyle = (ProcessWindowStyle)Enum.Parse(typeof(ProcessWindowStyle), windowStyle, ignoreCase: true);
            }
            string redirectStandardOutput =
                ConfigurationManager.AppSettings.Get("RedirectStandardOutput");
            if (redirectStandardOutput != null)
            {
                // Boolean.Parse accepts only "true" or "false", in any case, and throws on
                // anything else. A missing key keeps the default of false.
                procInfo.RedirectStandardOutput = Boolean.Parse(redirectStandardOutput);
            }
            string redirectStandardError = ConfigurationManager.AppSettings.Get("RedirectStandardError");
            if (redirectStandardError != null)
            {
                procInfo.RedirectStandardError = Boolean.Parse(redirectStandardError);
            }
            string redirectStandardInput = ConfigurationManager.AppSettings.Get("RedirectStandardInput");
            if (redirectStandardInput != null)
            {
                procInfo.RedirectStandardInput = Boolean.Parse(redirectStandardInput);
            }
            procInfo.FileName = executable;

            // Generate argument list & create process
            List<string> newArgs = new List<string>(args);
            // Drop the executable so only the remaining arguments are passed on. With one argument
            // the list is empty and no argument is passed on. Each one stays a single argument.
            newArgs.RemoveAt(0);
            foreach (string arg in newArgs)
            {
                procInfo.ArgumentList.Add(arg);
            }
            // Redirecting needs the shell off, so the shell is used only when nothing is redirected.
            procInfo.UseShellExecute = !(procInfo.RedirectStandardOutput || procInfo.RedirectStandardError
                || procInfo.RedirectStandardInput);
            // The returned Process is not kept or waited on, so the launcher exits once the
            // program is started.
            Process.Start(procInfo);
        }
    }
}
