/*
 * Runs the Host program under mono in a fresh temporary folder holding copies of the host, the
 * subassembly and the proxy template, and checks what it prints. xUnit builds a new instance per
 * test, so the constructor gives each test its own folder and Dispose deletes it. RunHost returns
 * the exit code, standard output and standard error, and Lines builds the expected output of four
 * lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class HostTests : IDisposable
    {
        const string Tokens = " Graben_unverbaut_Bettungstyp_3_variabel_V2021 e592bb51119d44f5acfbec3c990427ee.xaml 13.2.1758.0";

        /// <summary>
        /// Gives one line per method, in the order Host calls them; for prefix "New " each line
        /// starts with "New ".
        /// </summary>
        static string Lines(string prefix)
        {
            string lines = "";
            foreach (string name in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                lines += prefix + name + Tokens + "\n";
            return lines;
        }

        /// <summary>
        /// A new GUID per instance keeps tests from reusing each other's compiled proxy.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        string Template { get { return Path.Combine(folder, "ProxyDllTemplate.tpl"); } }
        string ProxyDll { get { return Path.Combine(folder, "e592bb51119d44f5acfbec3c990427ee_Proxy.dll"); } }

        public HostTests()
        {
            Directory.CreateDirectory(folder);
            // File.Copy throws if a file is missing from the test output directory.
            foreach (string file in new string[] { "Host.exe", "Graben_unverbaut_Bettungstyp_3_variabel.dll", "ProxyDllTemplate.tpl" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        (int exitCode, string output, string errors) RunHost()
        {
            var start = new ProcessStartInfo("mono", "Host.exe")
            {
                WorkingDirectory = folder, UseShellExecute = false,
                RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (Process host = Process.Start(start))
            {
                // Reading standard error asynchronously while standard output is read to the end
                // keeps either full pipe from blocking the host.
                var errors = host.StandardError.ReadToEndAsync();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return (host.ExitCode, output, errors.Result);
            }
        }

        [Fact]
        public void FirstUseCompilesTheProxyAndForwardsTheFourCalls()
        {
            var run = RunHost();
            Assert.Equal(0, run.exitCode);
            Assert.Equal(Lines(""), run.output);
            Assert.True(File.Exists(ProxyDll));
        }

        [Fact]
        public void ProxyIsRebuiltOnlyWhenTheTemplateIsNewer()
        {
            RunHost();
            // The edited template writes "New " first, so the output shows whether the proxy was
            // recompiled.
            File.WriteAllText(Template, File.ReadAllText(Template).Replace("WriteLine(\"", "WriteLine(\"New "));
            DateTime built = File.GetLastWriteTime(ProxyDll);

            // Dated before the proxy, the template must be ignored and the old output kept.
            File.SetLastWriteTime(Template, built.AddMinutes(-1));
            Assert.Equal(Lines(""), RunHost().output);

            File.SetLastWriteTime(Template, built.AddMinutes(1));
            Assert.Equal(Lines("New "), RunHost().output);
        }

        [Fact]
        public void ExistingProxyIsLoadedWithoutTheTemplate()
        {
            RunHost();
            File.Delete(Template);
            var run = RunHost();
            Assert.Equal(0, run.exitCode);
            Assert.Equal(Lines(""), run.output);
        }

        [Fact]
        public void TemplateThatDoesNotCompileFails()
        {
            // The placeholder stays, but "int = 1;" makes compilation fail.
            File.WriteAllText(Template, "public class %SubassemblyClassName_Proxy% { int = 1; }");
            var run = RunHost();
            Assert.NotEqual(0, run.exitCode);
            Assert.Contains("Failed to compile assembly from source!", run.errors);
            Assert.Contains("error CS1519: Unexpected symbol `='", run.errors);
        }
    }
}
