using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Prism.Ioc;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;

namespace Renletec.Infrastructure.Interactivity.Actions
{
    /// <summary>
    /// Shows the dialog a view model's DialogRequest asks for, through the interactivity service,
    /// with the view model as the view's data, and hands the code the dialog ended with back to
    /// the request.
    /// </summary>
    public class ShowDialogAction : TriggerAction<FrameworkElement>
    {
        public Type ViewType { get; set; }

        public string Caption { get; set; }

        public ShowDialogFlags Flags { get; set; } = ShowDialogFlags.EnableCloseButton;

        protected override void Invoke(object parameter)
        {
            if (parameter is DialogRequestEventArgs e)
            {
                var service = ContainerLocator.Container.Resolve<IInteractivityService>();
                e.Result = service.ShowDialog(Caption, e.Data, ViewType, e.Result, Flags);
            }
        }
    }
}
