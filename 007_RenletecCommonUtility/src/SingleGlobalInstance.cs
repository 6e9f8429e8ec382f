using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// Holds a named mutex for as long as it lives, so a second copy of a program can see that
    /// the first one runs.
    /// </summary>
    public sealed class SingleGlobalInstance : IDisposable
    {
        private readonly Mutex m_mutex;

        public SingleGlobalInstance(int timeoutMs, bool sessionLocal) : this(timeoutMs, sessionLocal, null)
        {
        }

        /// <summary>
        /// Without an id the entry assembly's Guid, or else its name, names the mutex. A mutex
        /// local to the session only sees copies run by the same user session.
        /// </summary>
        public SingleGlobalInstance(int timeoutMs, bool sessionLocal, string id)
        {
            var assembly = Assembly.GetEntryAssembly();
            id = id ?? assembly?.GetCustomAttribute<GuidAttribute>()?.Value ?? assembly?.GetName().Name;
            MutexId = string.Format("{0}\\{{{1}}}", sessionLocal ? "Local" : "Global", id);
            try
            {
                m_mutex = new Mutex(false, MutexId);
                IsSingleInstance = m_mutex.WaitOne(timeoutMs, false);
            }
            catch (AbandonedMutexException)
            {
                // The copy that held it ended without releasing it: the mutex is ours now.
                IsSingleInstance = true;
            }
            catch (UnauthorizedAccessException)
            {
                // Another user's copy created it.
                IsSingleInstance = false;
            }
        }

        public string MutexId { get; }

        public bool IsSingleInstance { get; }

        public void Dispose()
        {
            if (m_mutex == null)
                return;
            if (IsSingleInstance)
                m_mutex.ReleaseMutex();
            m_mutex.Dispose();
        }
    }
}
