/*
 * Lets a window receive key-binding updates. On attach it subscribes to UpdateKeyBindingsEvent
 * through Prism's event aggregator, and each published IKeyBindingService is asked to update the
 * window's InputBindings.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Prism.Ioc;
using Prism.Events;
using Renletec.Infrastructure.Interactivity.Services;
using Renletec.Services;

namespace Renletec.Infrastructure.Interactivity.Behaviors
{
    public class ShortcutRegistrationBehavior : Behavior<Window>
    {
        #region Methods
        
        protected override void OnAttached()
        {
            base.OnAttached();

            // Without a registered aggregator no subscription is made, and the window never
            // receives binding updates.
            if (ContainerLocator.Container.IsRegistered<IEventAggregator>())
            {
                // ThreadOption.UIThread delivers the callback on the UI thread, where the window's
                // InputBindings may be changed.
                ContainerLocator.Container.Resolve<IEventAggregator>()
                    .GetEvent<UpdateKeyBindingsEvent>()
                    .Subscribe(UpdateBindings, ThreadOption.UIThread);
            }
        }
        
        #endregion // Methods

        #region Private Methods

        private void UpdateBindings(IKeyBindingService service)
        {
            // A published null service is ignored.
            service?.UpdateBindings(AssociatedObject.InputBindings);
        }

        #endregion // Private Methods
    }
}
