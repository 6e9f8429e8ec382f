/*
 * Runs operations through a helper process started with the runas verb, talking to it over a
 * message-mode named pipe with binary serialization. Elevate and RevertElevation share one
 * reference-counted instance. The first Elevate creates the pipe, launches the helper with the
 * pipe name as its argument and blocks until it connects. Send writes a package and waits for the
 * reply, rethrowing any error it carries. When the count reaches zero, or on Dispose or
 * finalization, a shutdown package is sent, the pipe is closed and the helper is given up to a
 * second to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace Renletec.Common.UAC.Client {
    public sealed class UacServer : IDisposable {
        /// <summary>Instance lock</summary>
        static readonly object s_instanceLock = new object();
        /// <summary>Current instance ref count</summary>
        static int s_instanceRef = 0;
        /// <summary>Singleton</summary>
        static UacServer s_instance = null;

        /// <summary>Pipe/Elevated server handle</summary>
        NamedPipeServerStream m_pipe;
        /// <summary>UAC Server</summary>
        Process m_uacProcess;
        /// <summary>Pipe reentrance</summary>
        readonly object m_syncRoot = new object();

        /// <summary>Data formatter</summary>
        readonly BinaryFormatter m_formatter = new BinaryFormatter() {
            AssemblyFormat = FormatterAssemblyStyle.Simple,
        };

        UacServer() {
            // Create a session
            string sessionName = string.Format("Renletec.UAC.Client_{0}", DateTime.Now.ToFileTime());
            m_pipe = new NamedPipeServerStream(
                sessionName,
                PipeDirection.InOut,
                1,
                PipeTransmissionMode.Message
                );
            try {
                // Start the elevated server
                m_uacProcess = StartServer(sessionName);
                // Wait elevation
                m_pipe.WaitForConnection();
            } catch (Exception) {
                m_pipe.Dispose();
                m_pipe = null;
                throw;
            }
        }

        /// <summary>
        /// Stop connection and uac process
        /// </summary>
        ~UacServer() {
            StopServer();
        }

        internal static UacServer GetInstance() {
            lock (s_instanceLock) {
                if (s_instance == null) {
                    s_instance = new UacServer();
                }
                // Every call raises the count, including the one that created the instance, so
                // each Elevate needs a matching RevertElevation.
                Interlocked.Increment(ref s_instanceRef);
                return s_instance;
            }
        }

        /// <summary>
        /// Start the UAC server if not already done
        /// </summary>
        public static void Elevate() {
            GetInstance();
        }

        /// <summary>
        /// Must be called when elevation is no longer necessary
        /// </summary>
        public static void RevertElevation() {
            lock (s_instanceLock) {
                // Two Elevate calls give a count of 2. The first revert leaves 1 and returns, and
                // the second reaches 0 and disposes the instance.
                if (0 != Interlocked.Decrement(ref s_instanceRef)) {
                    return;
                }
                s_instance.Dispose();
                s_instance = null;
            }
        }

        internal void Send<T>(T package) where T : DataPackage {
            // The lock keeps each request paired with its own response when several threads send
            // at once.
            lock (m_syncRoot) {
                m_formatter.Serialize(m_pipe, package);
                // The helper sends no reply to Shutdown, so reading here would block.
                if (package.Operation == UacOperations.Shutdown) {
                    // No response
                    return;
                }
                // A reply that is not a ResponsePackage is ignored rather than treated as an
                // error.
                ResponsePackage response = m_formatter.Deserialize(m_pipe) as ResponsePackage;
                if (null != response && null != response.Error) {
                    throw response.Error;
                }
            }
        }

        /// <summary>
        /// Stop connection and uac process
        /// </summary>
        public void Dispose() {
            StopServer();
            GC.SuppressFinalize(this);
        }

        private static Process StartServer(string pipeName) {
            ProcessStartInfo psi = new ProcessStartInfo() {
                UseShellExecute = true,
                Verb = "runas",
                Arguments = pipeName
            };
            // Without an entry assembly, the helper is looked up by bare file name instead of next
            // to the executable.
            var entryPointAssembly = Assembly.GetEntryAssembly();
            if (null != entryPointAssembly) {
                psi.WorkingDirectory = Path.GetDirectoryName(entryPointAssembly.Location);
                psi.FileName = Path.Combine(psi.WorkingDirectory, "RenletecUACServer.exe");
            } else {
                psi.FileName = "RenletecUACServer.exe";
            }
            try {
                return Process.Start(psi);
            } catch (Exception ex) {
                throw new UacException("Failed to start UAC server", ex);
            }
        }

        private void StopServer() {
            if (null != m_pipe) {
                try {
                    // Failures are swallowed so the pipe is still closed when the helper has
                    // already gone.
                    m_formatter.Serialize(m_pipe, new DataPackage(UacOperations.Shutdown));
                    m_pipe.WaitForPipeDrain();
                } catch (Exception) {
                    // Consume exception
                }
                m_pipe.Close();
                m_pipe = null;
            }
            if (null != m_uacProcess) {
                if (!m_uacProcess.HasExited) {
                    try {
                        // Waits at most one second, and the process handle is closed whether or
                        // not the helper has exited.
                        m_uacProcess.WaitForExit(1000);
                    } catch (Exception) {
                        // Consume exception
                    }
                }
                m_uacProcess.Close();
                m_uacProcess = null;
            }
        }
    }
}
