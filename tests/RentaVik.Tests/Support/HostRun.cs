using System;
using System.Diagnostics;
using System.IO;

namespace RentaVik.Tests
{
    /// <summary>Runs the program from the start as a separate process with the given commands, as a person at the phone.</summary>
    public static class HostRun
    {
        /// <summary>The program's output, and whether it ended by itself within the time.</summary>
        public static (string Output, bool Ended) Run(string commands, int seconds, params (string Name, string Value)[] settings)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["XDG_DATA_HOME"] = Path.Combine(Path.GetTempPath(), "rentavik-run-" + Guid.NewGuid().ToString("N"));
            start.Environment.Remove("RENTAVIK_SERVER");
            foreach (var (name, value) in settings)
            {
                start.Environment[name] = value;
            }
            using var process = Process.Start(start);
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(commands);
            process.StandardInput.Flush();
            bool ended = process.WaitForExit(seconds * 1000);
            if (!ended)
            {
                process.Kill(true);
                process.WaitForExit();
            }
            return (output.Result, ended);
        }
    }
}
