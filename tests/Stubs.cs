using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dyno.Tests
{
    /// <summary>
    /// Runs a serial device stand-in from stubs/out on a pseudo-terminal linked at Link, and keeps
    /// what it prints.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Link = Path.Combine(Path.GetTempPath(), "dyno-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;
        private readonly List<string> output = new List<string>();

        public StandIn(string program, params string[] args)
        {
            process = Process.Start(new ProcessStartInfo(Path.Combine(Root, "stubs", "out", program),
                "\"" + Link + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (s, e) => { lock (output) { if (e.Data != null) output.Add(e.Data); } };
            process.BeginOutputReadLine();
            Until(() => File.Exists(Link));
        }

        public List<string> Output
        {
            get { lock (output) { return new List<string>(output); } }
        }

        /// <summary>
        /// Writes a line to the stand-in's standard input.
        /// </summary>
        public void Input(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Waits for the condition while the test's own message loop runs, so that the windows'
        /// timers tick.
        /// </summary>
        public static bool Pump(Func<bool> condition, int milliseconds = 10000)
        {
            return Until(() => { System.Windows.Forms.Application.DoEvents(); return condition(); }, milliseconds);
        }

        public static string Data(string name)
        {
            return Path.Combine(Root, "tests", "data", name);
        }

        /// <summary>
        /// Waits for the condition, up to ten seconds unless told.
        /// </summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            for (int i = 0; i < milliseconds / 50 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            File.Delete(Link);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Dyno.slnx")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }
}
