/*
 * Receives callbacks from AxProtector, passing each message on to the BootstrapActivator
 * singleton. It ignores startup and access-data queries and always answers SetAccessData with an
 * empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

namespace Renletec.Activator
{
    /// <summary>
    /// Ax callback class - AxProtector uses it to localize errors and warnings
    /// </summary>
    public class UserMessage
    {
        internal readonly static TraceSource Trace  = new TraceSource("Renletec.Activator");


        public UserMessage() { }


        /// <summary>
        /// The first call may create the singleton, which then captures the synchronization context
        /// of the calling thread.
        /// </summary>
        [STAThread]
        public DialogResult ShowMessage(int AxProtectorErrorCode, Dictionary<string,object> Parameters)
        {
            return BootstrapActivator.Current.HandleAxProtectorMessage(AxProtectorErrorCode, Parameters);
        }


        public void StartupMessage(string copyProtectionSystem) { }


        public void QueryAccessData(Dictionary<string, object> axAccValues) { }


        /// <summary>
        /// Always hands back a new empty dictionary, so no access data is supplied.
        /// </summary>
        public void SetAccessData(out Dictionary<string, object> axAccValues)
        {
            axAccValues = new Dictionary<string, object>();
        }
    }
}
