/*
 * Handles an interaction request on a D3DView by reading a ViewDirection from the request data,
 * turning the camera to it, then zooming to fit the model.
 */
using Renletec.Common.Prism.Interactivity;
using Microsoft.Xaml.Behaviors;
using Rig.Interop.Com;
using Rig.Interop.Wpf;

namespace Rig.Module.VSpike.UI.Actions
{
    ////  Interactions 

    class ToggleViewAction : TriggerAction<D3DView>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestEventArgs e = parameter as InteractionRequestEventArgs;
            if (e == null)
                return;

            // This unboxing cast throws if Data is not a ViewDirection.
            ViewDirection direction = (ViewDirection)e.Data;

            // Change camera view
            AssociatedObject.SetViewDirection(direction);

            // Fit the model into the view
            AssociatedObject.ZoomToFit();
        }
    }
}
