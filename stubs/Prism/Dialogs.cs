// Stand-in for Prism's dialog service (Prism.Wpf, not served by any registry here), written from
// 020's RenletecDialogService, RenletecInteractivityService, DialogWindow and MessageBoxViewModel
// and 024's dialog view model: a dialog is a view resolved by name, shown in a window resolved from
// the container, with a view model that receives the parameters and asks to close with a result.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);

        /// <summary>The value under the key, or the type's default when there is none.</summary>
        T GetValue<T>(string key);

        /// <summary>Tells a value that is there, null included, from one that is missing.</summary>
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            m_values[key] = value;
        }

        public T GetValue<T>(string key)
        {
            TryGetValue(key, out T value);
            return value;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            if (!m_values.TryGetValue(key, out var stored))
            {
                return false;
            }

            if (stored is T typed)
            {
                value = typed;
            }
            else if (stored != null)
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                value = (T)(type.IsEnum ? Enum.ToObject(type, stored) : Convert.ChangeType(stored, type));
            }

            return true;
        }
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public IDialogParameters Parameters { get; } = new DialogParameters();

        public ButtonResult Result { get; }
    }

    /// <summary>The view model of a dialog.</summary>
    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>The window hosting a dialog; a WPF Window supplies all but the result.</summary>
    public interface IDialogWindow
    {
        object Content { get; set; }

        object DataContext { get; set; }

        Window Owner { get; set; }

        Style Style { get; set; }

        IDialogResult Result { get; set; }

        event CancelEventHandler Closing;

        event EventHandler Closed;

        void Close();

        void Show();

        bool? ShowDialog();
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);
    }

    /// <summary>Shows dialogs; the application's service (020's RenletecDialogService) fills in their content.</summary>
    public abstract class DialogService : IDialogService
    {
        private readonly IContainerExtension m_container;

        protected DialogService(IContainerExtension containerExtension)
        {
            m_container = containerExtension;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ShowDialogWindow(name, parameters, callback, windowName, false);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ShowDialogWindow(name, parameters, callback, windowName, true);
        }

        /// <summary>Puts the dialog's view, with its view model, into the window and opens the view model.</summary>
        protected abstract void ConfigureDialogWindowContent(string dialogName, IDialogWindow window, IDialogParameters parameters);

        /// <summary>Sets the window's content, view model, title binding and owner.</summary>
        protected virtual void ConfigureDialogWindowProperties(IDialogWindow window, FrameworkElement dialogContent, IDialogAware viewModel)
        {
            window.Content = dialogContent;
            window.DataContext = viewModel;
            if (window is Window host)
            {
                host.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));
                if (window.Owner == null)
                {
                    window.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != host);
                }
            }
        }

        private void ShowDialogWindow(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName, bool modal)
        {
            var window = string.IsNullOrEmpty(windowName)
                ? m_container.Resolve<IDialogWindow>()
                : m_container.Resolve<IDialogWindow>(windowName);
            ConfigureDialogWindowContent(name, window, parameters ?? new DialogParameters());

            var viewModel = (IDialogAware)window.DataContext;
            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            CancelEventHandler closing = (s, e) => e.Cancel = !viewModel.CanCloseDialog();
            viewModel.RequestClose += requestClose;
            window.Closing += closing;

            EventHandler closed = null;
            closed = (s, e) =>
            {
                window.Closed -= closed;
                window.Closing -= closing;
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(window.Result ?? new DialogResult(ButtonResult.None));
                window.DataContext = null;
                window.Content = null;
            };
            window.Closed += closed;

            if (modal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }
    }
}
