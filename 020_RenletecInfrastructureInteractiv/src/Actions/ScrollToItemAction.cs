/*
 * Scrolls an ItemsControl to a requested data item: ExecuteRequest receives the item, looks up its
 * generated container and brings that container into view.
 */
using System.Windows;
using System.Windows.Controls;
using Renletec.Common.Prism.Interactivity;

namespace Renletec.Infrastructure.Interactivity.Actions
{
    public class ScrollToItemAction : InvokeRequestAction<ItemsControl>
    {
        protected override void ExecuteRequest(object data)
        {
            // Only ContentPresenter containers are handled. When the item has no generated
            // container, as with virtualized off-screen items, or its container is another type
            // such as ListBoxItem, nothing happens.
            var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(data) as ContentPresenter;
            if (container != null) container.BringIntoView();
        }
    }
}
