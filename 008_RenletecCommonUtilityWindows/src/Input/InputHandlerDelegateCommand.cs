using System;

namespace Renletec.Common.Utility.Windows.Input
{
    /// <summary>
    /// An input command whose parameter is the element of type <typeparamref name="T"/> the
    /// gesture targets; without a can-execute test it can always run.
    /// </summary>
    public class InputHandlerDelegateCommand<T> : InputHandlerCommand
    {
        private readonly Action<T, InputHandlerContext> m_execute;
        private readonly Func<T, InputHandlerContext, bool> m_canExecute;

        public InputHandlerDelegateCommand(Action<T, InputHandlerContext> execute, Func<T, InputHandlerContext, bool> canExecute = null)
        {
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
            m_canExecute = canExecute;
        }

        protected override bool OnCanExecute(object target)
        {
            return m_canExecute == null || m_canExecute((T)target, this);
        }

        protected override void OnExecute(object target)
        {
            m_execute((T)target, this);
        }
    }

    /// <summary>
    /// An input command that does not use its parameter.
    /// </summary>
    public class InputHandlerDelegateCommand : InputHandlerCommand
    {
        private readonly Action<InputHandlerContext> m_execute;

        public InputHandlerDelegateCommand(Action<InputHandlerContext> execute)
        {
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        protected override bool OnCanExecute(object target)
        {
            return true;
        }

        protected override void OnExecute(object target)
        {
            m_execute(this);
        }
    }
}
