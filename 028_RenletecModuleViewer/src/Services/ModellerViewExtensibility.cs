/*
 * Stores the left and right D3DView instances handed to SetView and exposes them as read-only
 * properties through IModellerViewExtensibility.
 */
using System.Windows.Controls;

using Renletec.Services;

namespace Renletec.Module.Viewer.Services
{
    public class ModellerViewExtensibility : IModellerViewExtensibility
    {
        /// <summary>
        /// Both sides are replaced together; each property stays null until the first call.
        /// </summary>
        public void SetView(Rig.Interop.Wpf.D3DView leftView, Rig.Interop.Wpf.D3DView rightView)
        {
            LeftView  = leftView;
            RightView = rightView;
        }

        public Rig.Interop.Wpf.D3DView LeftView
        {
            get;
            private set;
        }

        public Rig.Interop.Wpf.D3DView RightView
        {
            get;
            private set;
        }
    }
}
