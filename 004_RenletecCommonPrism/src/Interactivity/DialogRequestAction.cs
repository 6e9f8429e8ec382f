using System;
using System.Windows;
using global::Prism.Ioc;
using Microsoft.Xaml.Behaviors;
using Renletec.Common.Prism.Services;

namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// The view's answer to a <see cref="DialogRequest"/>: shows the requested view model in a
    /// dialog of <see cref="ViewType"/> (registered under its type name) through the interactivity
    /// service, and hands back the code the dialog ended with.
    /// </summary>
    public class DialogRequestAction : TriggerAction<FrameworkElement>
    {
        public Type ViewType { get; set; }

        public string Caption { get; set; }

        public ShowDialogFlags Flags { get; set; }

        protected override void Invoke(object parameter)
        {
            if (parameter is DialogRequestEventArgs e)
            {
                var service = ContainerLocator.Container.Resolve<IInteractivityService>();
                e.Result = service.ShowDialog(Caption, e.Data, ViewType, DialogResult.Cancel, Flags);
            }
        }
    }
}
