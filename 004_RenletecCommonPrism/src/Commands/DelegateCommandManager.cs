/*
 * Keeps a registry of Prism DelegateCommandBase instances keyed by name, and raises
 * CanExecuteChanged on all of them or on those whose names start with a given prefix. The
 * constructor captures the SynchronizationContext of the thread that creates the manager. When
 * that context is set, raising is posted to it along with a snapshot array of the commands;
 * otherwise raising runs at once on the caller's thread.
 */
namespace Renletec.Common.Prism.Commands
{
    using global::Prism.Commands;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class DelegateCommandManager
    {
        /// <summary>
        /// Uses the default string comparer, so names are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, DelegateCommandBase> m_commands = new Dictionary<string, DelegateCommandBase>();

        public DelegateCommandManager()
        {
            // This is null when the manager is built on a thread with no context, such as a plain
            // worker thread, and every raise is then synchronous.
            this.SyncContext = SynchronizationContext.Current;
        }

        public SynchronizationContext SyncContext { get; set; }

        public DelegateCommandBase this[string commandName] 
        {
            // An unknown name throws KeyNotFoundException; TryGetCommand returns false instead.
            get { return this.m_commands[commandName]; }
        }

        public DelegateCommandBase RegisterCommand(string commandName, DelegateCommandBase command)
        {
            if (string.IsNullOrEmpty(commandName))
            {
                throw new System.ArgumentNullException("commandName");
            }

            if (command is null)
            {
                throw new System.ArgumentNullException("command");
            }

            // Registering a name twice throws ArgumentException from Add.
            this.m_commands.Add(commandName, command);
            return command;
        }

        public void RaiseCanExecuteChanged(string namePrefix)
        {
            if (string.IsNullOrEmpty(namePrefix))
            {
                // A null or empty prefix raises on every registered command.
                this.RaiseCanExecuteChanged();
                return;
            }

            // This query runs lazily, and StartsWith is culture-sensitive: the prefix "File"
            // matches "FileOpen" and "FileSave" but not "OpenFile".
            var commands = this.m_commands
                .Where(r => r.Key.StartsWith(namePrefix))
                .Select(r => r.Value);

            if (commands.Any())
            {
                if (this.SyncContext != null)
                {
                    // ToArray fixes the matches now, because Post runs the update later on the
                    // context's thread.
                    this.SyncContext.Post((l) => this.InternalUpdate(l as IEnumerable<DelegateCommandBase>), commands.ToArray());
                }
                else
                {
                    this.InternalUpdate(commands);
                }
            }
        }

        public void RaiseCanExecuteChanged()
        {
            if (this.SyncContext != null)
            {
                this.SyncContext.Post((l) => this.InternalUpdate(l as IEnumerable<DelegateCommandBase>), this.m_commands.Values.ToArray());
            }
            else
            {
                this.InternalUpdate(this.m_commands.Values);
            }
        }

        public bool TryGetCommand(string commandName, out DelegateCommandBase command)
        {
            return this.m_commands.TryGetValue(commandName, out command);
        }


        private void InternalUpdate(IEnumerable<DelegateCommandBase> cmdList)
        {
            // The cast in the posted lambda yields null if the state is not a command sequence, so
            // this skips it.
            if (cmdList is null)
            {
                return;
            }

            foreach (var delegateCommand in cmdList)
            {
                delegateCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
