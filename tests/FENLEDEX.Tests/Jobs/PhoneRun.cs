using System;
using System.Diagnostics;
using System.IO;

namespace FENLEDEX.Tests.Jobs
{
    /// <summary>
    /// Runs the app from its start on the phone host (stubs/Phone) in its own process, as a user would:
    /// a script of phone commands in, the screens it printed out. One data root is the phone's storage.
    /// </summary>
    public static class PhoneRun
    {
        public static string Run(string dataRoot, params string[] commands)
        {
            var script = Path.Combine(dataRoot + ".script");
            File.WriteAllLines(script, commands);
            var phone = Path.Combine(AppContext.BaseDirectory, "Phone.dll");
            var start = new ProcessStartInfo("dotnet", $"\"{phone}\" --data \"{dataRoot}\" --script \"{script}\" --printer 127.0.0.1 --servers http://127.0.0.1:8080")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            using (var process = Process.Start(start))
            {
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(180000))
                {
                    process.Kill(true);
                }
                return output.Result + error.Result;
            }
        }
    }
}
