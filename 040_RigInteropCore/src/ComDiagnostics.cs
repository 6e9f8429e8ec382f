/*
 * Keeps a process-wide registry of live ComObject instances, guarded by one lock, so that leaks
 * and mismatched releases can be reported. AddObject records each object under its hash code,
 * together with its type and a stack trace that includes file information. RemoveObject drops that
 * entry again. A second add under a hash already present goes to the doubled list, and a removal
 * of a hash not present goes to the unknown list; each case is also traced as an error at once.
 * The counters and GenerateReport read all three collections under the same lock, and nothing here
 * ever clears them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace Rig.Interop.Core
{
    public static class ComDiagnostics
    {
        /// <summary>
        /// True when any of the three collections is non-empty, so a run in which every registered
        /// object was removed exactly once reports false.
        /// </summary>
        public static bool HasInconsistencies
        {
            get
            {
                lock (m_lock)
                {
                    return m_allocatedObjects.Count != 0 || m_doubleEntries.Count != 0 || m_unknownEntries.Count != 0;
                }
            }
        }


        public static int AllocatedObjects
        {
            get
            {
                lock (m_lock)
                {
                    return m_allocatedObjects.Count;
                }
            }
        }


        public static int DuplicetedEntries
        {
            get
            {
                lock (m_lock)
                {
                    return m_doubleEntries.Count;
                }
            }
        }


        public static int UnknownEntries
        {
            get
            {
                lock (m_lock)
                {
                    return m_unknownEntries.Count;
                }
            }
        }


        /// <summary>
        /// Writes up to three sections as trace warnings and skips empty ones. Each entry shows the
        /// object type and the call stack captured when it was recorded, indented one level under
        /// its heading. The lock is held for the whole report, so AddObject and RemoveObject on
        /// other threads wait until it finishes.
        /// </summary>
        public static void GenerateReport()
        {
            lock (m_lock)
            {
                if (m_allocatedObjects.Count != 0)
                {
                    Trace.TraceWarning(">>>>> Allocated/leacked objects:");

                    using (new PushTraceIndent())
                    {
                        foreach (var e in m_allocatedObjects)
                        {
                            Trace.TraceWarning($"Object hash:{e.Key}");
                            CreateReport(e.Value.Item1, e.Value.Item2, kOperationCreated, (s) => Trace.TraceWarning(s));
                        }
                    }
                }

                if (m_doubleEntries.Count != 0)
                {
                    Trace.TraceWarning(">>>>> Doubled entries:");

                    using (new PushTraceIndent())
                    {
                        foreach (var e in m_doubleEntries)
                        {
                            // A doubled entry carries the stack of the second add, so it is
                            // labelled as created.
                            CreateReport(e.Item1, e.Item2, kOperationCreated, (s) => Trace.TraceWarning(s));
                        }
                    }

                }

                if (m_unknownEntries.Count != 0)
                {
                    Trace.TraceWarning(">>>>> Enknown entries:");

                    using (new PushTraceIndent())
                    {
                        foreach (var e in m_unknownEntries)
                        {
                            // An unknown entry was captured at removal time, hence the removed
                            // label.
                            CreateReport(e.Item1, e.Item2, kOperationRemoved, (s) => Trace.TraceWarning(s));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sends the report to a file as well as to the listeners already attached, by adding a
        /// text listener for the length of the call. The finally block removes and closes that
        /// listener even if reporting throws.
        /// </summary>
        public static void GenerateReport(string filePath)
        {
            var listener = new TextWriterTraceListener(filePath);
            try
            {
                Trace.Listeners.Add(listener);
                GenerateReport();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                listener.Close();
            }
        }


        internal static void AddObject(ComObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            lock (m_lock)
            {
                // The stack trace is captured on every add, before the hash is checked, because
                // both branches use it.
                var info = (obj.GetType(), new StackTrace(true));
                var hash = obj.GetHashCode();

                // Objects are keyed by GetHashCode, so two live objects with equal hash codes end
                // up here as a doubled entry.
                if (!m_allocatedObjects.ContainsKey(hash))
                {
                    m_allocatedObjects.Add(hash, info);
                }
                else
                {
                    m_doubleEntries.Add(info);
                    Trace.TraceError("Duplicated ComObject.");
                    CreateReport(info.Item1, info.Item2, kOperationCreated, (s) => Trace.TraceError(s));
                }
            }
        }


        internal static void RemoveObject(ComObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            lock (m_lock)
            {
                // Only a failed removal pays the cost of capturing a stack trace.
                if (!m_allocatedObjects.Remove(obj.GetHashCode()))
                {
                    var info = (obj.GetType(), new StackTrace(true));
                    m_unknownEntries.Add(info);
                    Trace.TraceError("ComObject not registered.");
                    CreateReport(info.Item1, info.Item2, kOperationRemoved, (s) => Trace.TraceError(s));
                }
            }
        }


        /// <summary>
        /// Writes the type name, then the operation label, then the stack indented one level; the
        /// writer decides whether lines go out as warnings or errors.
        /// </summary>
        private static void CreateReport(Type objectType, StackTrace callStack, string operationName, Action<string> writer)
        {
            writer($"Object type: {objectType.FullName}");
            writer($"{operationName}:");

            using (new PushTraceIndent())
            {
                writer(callStack.ToString());
            }
        }


        private const string kOperationCreated = "Created";


        private const string kOperationRemoved = "Removed";


        private static readonly object m_lock = new object();


        private static readonly Dictionary<int, (Type, StackTrace)> m_allocatedObjects = new Dictionary<int, (Type, StackTrace)>();


        private static readonly List<(Type, StackTrace)> m_doubleEntries = new List<(Type, StackTrace)>();


        private static readonly List<(Type, StackTrace)> m_unknownEntries = new List<(Type, StackTrace)>();


        /// <summary>
        /// Raises the trace indent when built and lowers it on dispose, so a using block scopes the
        /// indent; Trace.IndentLevel is shared, process-wide state.
        /// </summary>
        sealed class PushTraceIndent: IDisposable
        {
            public PushTraceIndent()
            {
                Trace.IndentLevel++;
            }

            public void Dispose()
            {
                Trace.IndentLevel--;
            }
        }
    }
}
