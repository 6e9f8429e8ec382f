using System;

namespace Renletec.Common.UAC.Client
{
    /// <summary>
    /// ServerLink, provides access to the server API based on current identity
    /// </summary>
    public abstract class ServerLink : IDisposable
    {
        private Lazy<UacServer> m_server;

        /// <summary>
        /// Using the protected constructor to prevent direct construction out or class but allow for inheriting class
        /// Getting the instance of the server based on the current identity.
        /// </summary>
        protected ServerLink()
        {
            // Passing true runs the factory once, even if several threads first read Server
            // together.
            m_server = new Lazy<UacServer>(() => UacServer.GetInstance(), true);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ServerLink()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposing pattern, called by users.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing pattern, called by Dispose and by the finalizer.
        /// </summary>
        /// <param name="disposing">State to track that should only be called by the GC if the client
        /// has not called the Dispose method</param>
        protected virtual void Dispose(bool disposing)
        {
            // IsValueCreated is checked first so disposal never opens an unused connection;
            // elevation is reverted only if a server was obtained.
            if(m_server != null && m_server.IsValueCreated && m_server.Value != null)
            {
                UacServer.RevertElevation();
            }

            // Clearing the field makes a repeated Dispose skip the revert.
            m_server = null;
        }

        internal UacServer Server { get { return m_server.Value; } }
    }


}
