using Prism.Ioc;
using Prism.Services.Dialogs;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Interactivity.Services;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Renletec.Infrastructure.Interactivity.Views;
using Renletec.Services;
using Rig.Interop;

namespace Renletec.Infrastructure.Interactivity.Extensions
{
  /// <summary>
  /// Extension methods for <see cref="IContainerRegistry"/>.
  /// </summary>
  public static class ContainerRegistryExtensions
  {
    /// <summary>
    /// Registers the interactivity services of this assembly (interactivity, dialog, key binding and resource loader
    /// services), the dialog window and the dialog views, and the camera and scanner view model factories.
    /// </summary>
    /// <param name="containerRegistry">The application's container; the key binding service must be resolved on the UI thread.</param>
    public static void RegisterInteractivity( this IContainerRegistry containerRegistry )
    {
      containerRegistry.RegisterSingleton<IDialogService, RenletecDialogService>();
      containerRegistry.Register( typeof( IDialogWindow ), typeof( DialogWindow ), DialogWindow.kWindowName );

      // Dialog contents are resolved by their type's name (RenletecInteractivityService.ShowDialog).
      containerRegistry.RegisterDialog<MessageBoxView>();
      containerRegistry.RegisterDialog<AboutDialog>();
      containerRegistry.RegisterDialog<CameraCaptureDialog>();
      containerRegistry.RegisterDialog<ScannerCaptureDialog>();
      containerRegistry.RegisterDialog<ConfirmNavigationDialog>();
      containerRegistry.RegisterDialog<ConfirmOverwriteDialog>();
      containerRegistry.RegisterDialog<SelectWorkflowDialog>();

      containerRegistry.RegisterManySingleton<RenletecInteractivityService>( typeof( IInteractivityService ), typeof( Rig.Interop.Com.IInteractivityService ) );
      containerRegistry.RegisterManySingleton<RenletecKeyBindingService>( typeof( IKeyBindingService ), typeof( ISettingsProvider ) );
      containerRegistry.RegisterSingleton<IResourceLoaderService, ResourceLoaderService>();

      // Named, so that the hardware manager resolves both factories.
      containerRegistry.Register( typeof( IDeviceViewModelFactory ), typeof( CameraDeviceViewModelFactory ), nameof( CameraDeviceViewModelFactory ) );
      containerRegistry.Register( typeof( IDeviceViewModelFactory ), typeof( ScannerDeviceViewModelFactory ), nameof( ScannerDeviceViewModelFactory ) );
    }
  }
}
