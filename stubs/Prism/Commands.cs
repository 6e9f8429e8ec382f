// Stand-in for Prism's commands (Prism.Core, not served by any registry here), written from the
// tree's callers: delegate commands with an optional can-execute test, and the composite command
// that ApplicationService and the modules use for the startup and shutdown hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Base of the delegate commands. CanExecuteChanged is raised on the synchronization context
    /// of the thread that made the command, when there is one.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext m_syncContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (m_syncContext != null && m_syncContext != SynchronizationContext.Current)
            {
                m_syncContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            m_execute = executeMethod;
            m_canExecute = canExecuteMethod;
        }

        protected override bool CanExecute(object parameter) => m_canExecute();

        protected override void Execute(object parameter) => m_execute();
    }

    /// <summary>
    /// A command with a parameter of type <typeparamref name="T"/> (the tree uses reference types
    /// and nullables, so a null parameter always converts).
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> m_execute;
        private readonly Func<T, bool> m_canExecute;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            m_execute = executeMethod;
            m_canExecute = canExecuteMethod;
        }

        public bool CanExecute(T parameter) => m_canExecute(parameter);

        public void Execute(T parameter) => m_execute(parameter);

        protected override bool CanExecute(object parameter) => CanExecute((T)parameter);

        protected override void Execute(object parameter) => Execute((T)parameter);
    }

    /// <summary>
    /// Runs its registered commands in the order they were registered; it can execute when all of
    /// them can.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> m_commands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public void RegisterCommand(ICommand command)
        {
            lock (m_commands)
            {
                m_commands.Add(command);
            }

            command.CanExecuteChanged += (s, e) => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter) => Snapshot().All(c => c.CanExecute(parameter));

        public void Execute(object parameter)
        {
            foreach (var command in Snapshot())
            {
                command.Execute(parameter);
            }
        }

        private ICommand[] Snapshot()
        {
            lock (m_commands)
            {
                return m_commands.ToArray();
            }
        }
    }
}
