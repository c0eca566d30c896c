/*
 * Checks which messages AswmEntDebug lets through, by the flag files it finds. Each test gets a
 * fresh AppDomain and loads Writer into it, so the debug class loads there anew and its Trace
 * output is caught in a StringWriter. Dispose unloads the domain and deletes the ClientAgent flag
 * file. One test expects messages of the ClientAgent source and untagged ones to pass while others
 * are dropped. The other expects the flags to be read when the type loads and again only after ten
 * seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using DbgLib;
using Xunit;

namespace IxneVex.Tests
{
    public class DebugFlagTests : IDisposable
    {
        // Under Mono the code finds a file of the working folder whose name is literally this path;
        // Mono's own file calls would map its backslashes, so libc creates it.
        const string ClientAgentFlag = @"C:\ASWMEntDbgDir\DebugSetting_ClientAgent.txt";

        [DllImport("libc")]
        static extern int creat(string path, int mode);

        [DllImport("libc")]
        static extern int close(int fd);

        static void SetClientAgentFlag()
        {
            // creat makes an empty file with mode 420, which is octal 644 (owner read and write,
            // others read). close frees the descriptor at once.
            close(creat(ClientAgentFlag, 420));
        }

        /// <summary>
        /// Runs in its own AppDomain, so AswmEntDebug loads there afresh and reads the flag files then.
        /// </summary>
        public class Writer : MarshalByRefObject
        {
            readonly StringWriter output = new StringWriter();

            public Writer()
            {
                // The listener is added in the test domain, so it catches only what is traced
                // there.
                Trace.Listeners.Add(new TextWriterTraceListener(output));
                Trace.AutoFlush = true;
            }

            public string Write(string message, DebugSource source)
            {
                AswmEntDebug.WriteLine(message, source);
                // Returns everything caught so far, not just this message, so a test can compare
                // the whole run at once.
                return output.ToString();
            }

            public string Write(string message)
            {
                AswmEntDebug.WriteLine(message);
                return output.ToString();
            }
        }

        /// <summary>
        /// Copying the current setup gives the new domain the same base folder, where it can find
        /// the test assembly and DbgLib.
        /// </summary>
        readonly AppDomain domain = AppDomain.CreateDomain("DebugFlagTests", null, AppDomain.CurrentDomain.SetupInformation);

        Writer NewWriter()
        {
            // Writer derives from MarshalByRefObject, so a proxy comes back and its calls run in
            // the other domain.
            return (Writer)domain.CreateInstanceAndUnwrap(typeof(Writer).Assembly.FullName, typeof(Writer).FullName);
        }

        public void Dispose()
        {
            // Unloading drops that domain's AswmEntDebug together with whatever flags it read.
            AppDomain.Unload(domain);
            File.Delete(ClientAgentFlag);
        }

        [Fact]
        public void AClientAgentFlagLetsItsOwnAndUntaggedMessagesThrough()
        {
            SetClientAgentFlag();
            var writer = NewWriter();

            writer.Write("agent", DebugSource.ClinetAgent);
            writer.Write("untagged");
            writer.Write("server", DebugSource.MainServer);
            string output = writer.Write("flash", DebugSource.BIOSFlash);

            Assert.Equal("agent" + Environment.NewLine + "untagged" + Environment.NewLine, output);
        }

        [Fact]
        public void FlagsAreReadWhenTheTypeLoadsThenAtMostEveryTenSeconds()
        {
            var writer = NewWriter();
            // The type loads on this call, while no flag file exists yet, so nothing passes.
            Assert.Equal("", writer.Write("before", DebugSource.ClinetAgent));

            SetClientAgentFlag();
            // The flag now exists, but the earlier reading is less than ten seconds old and still
            // holds.
            Assert.Equal("", writer.Write("cached", DebugSource.ClinetAgent));

            // The extra half second lets the next write come after the ten-second limit.
            Thread.Sleep(TimeSpan.FromSeconds(10.5));
            Assert.Equal("after" + Environment.NewLine, writer.Write("after", DebugSource.ClinetAgent));
        }
    }
}
