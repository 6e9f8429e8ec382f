using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using Renletec.Common.Prism.Interactivity;
using Renletec.Style.Controls;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Renletec.Infrastructure.Interactivity.Services
{
  /// <summary>
  /// Application specific implementation of <see cref="IDialogService"/>.
  /// </summary>
  internal class RenletecDialogService : DialogService
  {
    /// <summary>
    /// Passing on the instance to the base constructor and holding onto own instance since they are private fields.
    /// </summary>
    public RenletecDialogService( IContainerExtension containerExtension ) : base( containerExtension )
    {
      // The base class keeps its container private, so a copy is held here for resolving dialog
      // content.
      m_provider = containerExtension;
    }

    #region DialogService override API

    /// <summary>
    /// Responsible for configuring the mechanism (window object) that is hosting the dialog 
    /// content (i.e. for centering over an owner, configuring buttons if needed).
    /// </summary>
    /// <param name="dialogName">The name of the dialog</param>
    /// <param name="window">The window object hosting the content</param>
    /// <param name="parameters">Parameters that were passed into the dialog</param>
    /// <remarks>Invoked by the Show(...) APIs after the dialog content is resolved.</remarks>
    protected override void ConfigureDialogWindowContent( string dialogName, IDialogWindow window, IDialogParameters parameters )
    {
      // Content is resolved by the registered dialog name; anything that is not a FrameworkElement
      // cannot carry a DataContext and is rejected.
      var dialogContent = m_provider.Resolve<object>( dialogName ) as FrameworkElement;
      if ( dialogContent == null )
      {
        throw new NullReferenceException( "A dialog's content must be a FrameworkElement" );
      }

      // An explicit view model from the parameters takes precedence; auto-wiring below only runs
      // when none was supplied.
      var explicitViewModel = parameters.GetViewModel();
      if ( explicitViewModel != null )
      {
        dialogContent.DataContext = explicitViewModel;
      }

      if ( dialogContent.DataContext == null )
      {
        ViewModelLocator.SetAutoWireViewModel( dialogContent, true );
      }

      var dialogViewModel = dialogContent.DataContext as IDialogAware;
      if ( dialogViewModel == null )
      {
        throw new NullReferenceException( "A dialog's ViewModel must implement the IDialogAware interface" );
      }

      // Base window properties are set first so the style, owner and sizing below override them.
      ConfigureDialogWindowProperties( window, dialogContent, dialogViewModel );

      // The hosting window registered for these dialogs must be a ChromelessWindow, or this cast
      // throws.
      var renletecWindow = (ChromelessWindow)window;

      // Apply new style and settings
      renletecWindow.Style = parameters.GetValue<System.Windows.Style>( "WindowStyle", window.Style);
      renletecWindow.Owner = parameters.GetValue<Window>( "OwnerWindow", window.Owner );
      renletecWindow.ResizeMode = parameters.GetValue<ResizeMode>( "ResizeMode", ResizeMode.NoResize );
      renletecWindow.SizeToContent = parameters.GetValue<SizeToContent>( "SizeToContent", SizeToContent.WidthAndHeight );
      // The window language follows the current UI culture so culture-sensitive bindings format
      // accordingly.
      renletecWindow.Language = XmlLanguage.GetLanguage( CultureInfo.CurrentUICulture.IetfLanguageTag );
      renletecWindow.EnableCloseButton = parameters.GetValue<bool>( "EnableCloseButton", true );
      renletecWindow.WindowState = parameters.GetValue<bool>( "ShowMaximized", false ) ? WindowState.Maximized : WindowState.Normal;

      // Finish initialization after view is ready.
      MvvmHelpers.ViewAndViewModelAction<IDialogAware>( dialogViewModel, d => d.OnDialogOpened( parameters ) );
    }

    #endregion

    #region Fields

    private readonly Prism.Ioc.IContainerProvider m_provider = null;

    #endregion
  }
}
