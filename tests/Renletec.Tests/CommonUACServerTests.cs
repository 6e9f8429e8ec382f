/*
 * Runs the elevated UAC server in-process against a pipe the test owns, and talks to it as its
 * client would. Each test creates a uniquely named byte-mode pipe, starts the server assembly's
 * entry point on a task with that pipe name, and waits for it to connect. Requests go out with a
 * BinaryFormatter, and each file request is answered with one ResponsePackage. A Shutdown package,
 * or an object that is not a package, must make the server return 0 within five seconds.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using Renletec.Common.UAC;
using Xunit;

namespace Renletec.Tests
{
    // The elevated server (030) driven over its pipe as the UAC client (006) drives it. The pipe
    // is opened in byte mode here: Mono has no message mode, which the client asks for.
    public class CommonUACServerTests
    {
        /// <summary>
        /// Simple assembly format records types by their assembly's simple name only, so the server
        /// can deserialize these packages without matching the test's version details.
        /// </summary>
        private readonly BinaryFormatter m_formatter = new BinaryFormatter { AssemblyFormat = FormatterAssemblyStyle.Simple };

        [Fact]
        public async Task ServerWritesFilesAndAnswersEachRequestUntilShutdown()
        {
            // A fresh folder for each run keeps runs apart; the target is two folders deep, in
            // folders that do not exist yet, so the first write passes only if the server creates
            // them.
            var folder = Path.Combine(Path.GetTempPath(), "uac-" + Guid.NewGuid().ToString("N"));
            var target = Path.Combine(folder, "sub", "device.cfg");
            var pipeName = "Renletec.UAC.Test_" + Guid.NewGuid().ToString("N");
            using (var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
            {
                // The entry point is given the pipe name as its only argument, and the task's
                // result is the value the entry point returns.
                var server = Task.Run(() => Assembly.Load("RenletecUACServer").EntryPoint.Invoke(null, new object[] { new[] { pipeName } }));
                pipe.WaitForConnection();

                var written = Send(pipe, new FilePackage(target, new MemoryStream(new byte[] { 1, 2, 3 })));
                Assert.Null(written.Error);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target));

                // A folder cannot be overwritten as a file: the failure comes back, the server goes on.
                var failed = Send(pipe, new FilePackage(Path.Combine(folder, "sub"), new MemoryStream()));
                // The error response names the operation that failed.
                Assert.NotNull(failed.Error);
                Assert.Equal(UacOperations.FileWrite, failed.Operation);

                // No response is read after Shutdown; the server is expected to end instead.
                m_formatter.Serialize(pipe, new DataPackage(UacOperations.Shutdown));
                // The delay bounds the wait, so a server that never ends fails this assertion
                // instead of hanging the test.
                Assert.Same(server, await Task.WhenAny(server, Task.Delay(5000)));
                Assert.Equal(0, await server);
            }

            // The folder is deleted only after the pipe is disposed and the server has ended.
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ServerEndsTheSessionOnAnObjectThatIsNoPackage()
        {
            var pipeName = "Renletec.UAC.Test_" + Guid.NewGuid().ToString("N");
            using (var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
            {
                var server = Task.Run(() => Assembly.Load("RenletecUACServer").EntryPoint.Invoke(null, new object[] { new[] { pipeName } }));
                pipe.WaitForConnection();

                // A serializable object that is not a package must end the session cleanly, not
                // leave the server waiting.
                m_formatter.Serialize(pipe, new System.Collections.ArrayList { "HKLM" });
                Assert.Same(server, await Task.WhenAny(server, Task.Delay(5000)));
                Assert.Equal(0, await server);
            }
        }

        /// <summary>
        /// Writes one request, then reads exactly one object back from the same stream, so requests
        /// and answers stay paired.
        /// </summary>
        private ResponsePackage Send(Stream pipe, DataPackage package)
        {
            m_formatter.Serialize(pipe, package);
            return (ResponsePackage)m_formatter.Deserialize(pipe);
        }
    }
}
