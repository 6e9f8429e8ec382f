using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using Microsoft.Win32;

using Renletec.Common;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Common.Utility.Windows;
using Renletec.Controls;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Renletec.Infrastructure.Interactivity.Views;

using Prism.Common;
using Prism.Services.Dialogs;

using SWF = System.Windows.Forms;

namespace Renletec.Infrastructure.Interactivity.Services
{
  /// <summary>
  /// This class supports common user interactivity services.
  /// </summary>
  /// <remarks>
  /// All methods operate on the active window, if there is one.  Otherwise, they use the main window.
  /// </remarks>
  public class RenletecInteractivityService : IInteractivityService, Rig.Interop.Com.IInteractivityService
  {
    #region Constructors and Methods

    /// <summary>
    /// Initializes a new instance of the <see cref="RenletecInteractivityService" /> class.
    /// </summary>
    /// <param name="applicationService">The application service.</param>
    /// <param name="dialogService">The dialog service.</param>
    public RenletecInteractivityService( IApplicationService applicationService, IDialogService dialogService )
    {
      // Both dependencies are required; every dialog path reads the product name or shows through
      // the dialog service.
      m_appService = applicationService;
      m_dialogService = dialogService;
    }

    /// <summary>
    /// Displays a modal dialog box with the specified message, error symbol, default message box result, message box buttons, and caption.
    /// </summary>
    /// <returns>The result of the message box.</returns>
    /// <param name="message">The message.</param>
    /// <param name="buttons">The buttons (OK, Yes/No, Yes/No/Cancel).</param>
    /// <param name="image">The symbol (Information, Error, Warning, Question, None).</param>
    /// <param name="defaultResult">The default button (OK, Yes, No).</param>
    /// <param name="errorInfo">Any relevant error information.</param>
    public MessageBoxResult ShowMessage( string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, Exception errorInfo )
    {
      MessageBoxResult result;

      // A null window here yields no style lookup and no owner, so a message box may be shown
      // without a UI window.
      var activeWindow = GetActiveWindow();

      var viewModel = new MessageBoxViewModel( message, buttons, image, defaultResult, errorInfo );
      var dlgParams = new DialogParameters();
      dlgParams.SetTitle( m_appService.ProductName );
      dlgParams.SetViewModel( viewModel );

      dlgParams.Add( "ResizeMode", ResizeMode.NoResize );
      dlgParams.Add( "SizeToContent", SizeToContent.WidthAndHeight );
      dlgParams.Add( "OwnerWindow", activeWindow );
      // A missing style resource yields null, and the dialog service then keeps the window's own
      // style.
      dlgParams.Add( "WindowStyle", activeWindow?.TryFindResource( kDialogStyleName ) );

      // Begin and End are paired in try/finally so the owner's effect and cursor are restored even
      // if the dialog throws.
      BeginInteraction( activeWindow );
      try
      {
        // If the dialog closes without invoking the callback, the caller gets the default result.
        result = defaultResult;
        m_dialogService.ShowDialog( nameof( MessageBoxView ), dlgParams, ( dialogResult ) => 
        { 
          result = dialogResult.Parameters.GetDialogResult<MessageBoxResult>( defaultResult );
        }, "RENLETECDialog");
        return result;
      }
      finally
      {
        EndInteraction();
      }
    }

    /// <summary>
    /// Displays a modal dialog view with the specified view model.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="viewType">The view type.</param>
    /// <param name="defaultResult">The default result.</param>
    /// <param name="flags">The dialog service flags.</param>
    /// <returns>The result of the dialog.</returns>
    /// <remarks>
    /// This should only by used by derived classes that want the ability to show their own views.
    /// </remarks>
    public int ShowDialog( string caption, object viewModel, Type viewType, int defaultResult, ShowDialogFlags flags )
    {
      int result;

      var activeWindow = GetActiveWindow();

      var dlgParams = new DialogParameters();
      // An empty caption falls back to the product name.
      dlgParams.SetTitle( string.IsNullOrEmpty( caption ) ? m_appService.ProductName : caption );
      dlgParams.SetViewModel( viewModel );

      // Resizable dialogs get a grip; otherwise size is fixed and follows content.
      dlgParams.Add( "ResizeMode", (flags & ShowDialogFlags.Resizable) != 0 ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize );
      dlgParams.Add( "SizeToContent", SizeToContent.WidthAndHeight );
      dlgParams.Add( "EnableCloseButton", (flags & ShowDialogFlags.EnableCloseButton) != 0 ? true : false );
      dlgParams.Add( "OwnerWindow", activeWindow );

      // The style is chosen by flag and looked up from the owner's resources so themed overrides
      // apply.
      var style = (flags & ShowDialogFlags.UseBorderlessDialog) != 0 ? kBorderlessDialogStyleName : kDialogStyleName;
      dlgParams.Add( "WindowStyle", activeWindow?.TryFindResource(style) );

      dlgParams.Add( "ShowMaximized", (flags & ShowDialogFlags.ShowMaximized) != 0 );

      BeginInteraction( activeWindow );
      try
      {
        result = defaultResult;
        // The view is resolved by its type's simple name, so the view must be registered under
        // that name.
        m_dialogService.ShowDialog( viewType.Name, dlgParams, ( dialogResult ) => 
        { 
          result = dialogResult.Parameters.GetDialogResult<int>( defaultResult );
        }, "RENLETECDialog");
        return result;
      }
      finally
      {
        EndInteraction();
      }
    }

    /// <summary>
    /// Shows a message in a fade popup of the active window.
    /// </summary>
    /// <param name="message">The message.</param>
    public void ShowPopup( string message )
    {
      // Without any window there is nowhere to host a popup, so the call is silently ignored.
      var activeWindow = GetActiveWindow();
      if ( activeWindow == null )
      {
        return;
      }

      PopupFadeAnimationManager animationManager;
      // One animation manager per window lets popups on the same window share its queue.
      if ( !m_animationManager.TryGetValue( activeWindow, out animationManager ) )
      {
        animationManager = new PopupFadeAnimationManager( activeWindow );

        // The handler is attached only once, when the manager is created, and removes the entry
        // when the window closes.
        activeWindow.Closing += this.PopupOwner_Closing;

        m_animationManager.Add( activeWindow, animationManager );
      }

      animationManager.AddPopup( message, GetPopupDataTemplate( activeWindow ), UXCustomization.GetPopupFadeDuration( activeWindow ) );
    }

    /// <summary>
    /// Displays a dialog for selecting a file to open.
    /// </summary>
    /// <param name="filters">The extension filters including description and list of extensions; null to show all files.</param>
    /// <param name="defaultFolder">The default folder; empty to use the currently selected folder.</param>
    /// <param name="defaultFilter">Zero-based index of the default extension filter (valid when filters specified).</param>
    /// <param name="caption">The dialog caption.</param>
    /// <returns>A tuple containing the selected path and zero-based filter index, or null if the operation was cancelled by the user.</returns>
    public Tuple<string, int> OpenFileDialog( Tuple<string, string>[] filters, string defaultFolder, int defaultFilter, string caption )
    {
      var dlg = new OpenFileDialog
      {
        Multiselect = false,
        ShowReadOnly = false,
        CheckFileExists = true,
        DereferenceLinks = true
      };

      var results = ShowFileDialogImpl( dlg, filters, defaultFolder, defaultFilter, caption );
      if ( results == null )
        return null;

      // A single-select dialog returns one path, so only the first entry is taken.
      return new Tuple<string, int>( results.Item1[0], results.Item2 );
    }

    /// <summary>
    /// Displays a dialog for selecting a one or more files to open.
    /// </summary>
    /// <param name="filters">The extension filters including description and list of extensions; null to show all files.</param>
    /// <param name="defaultFolder">The default folder; empty to use the currently selected folder.</param>
    /// <param name="defaultFilter">Zero-based index of the default extension filter (valid when filters specified).</param>
    /// <param name="caption">The dialog caption.</param>
    /// <returns>A tuple containing the selected paths and zero-based filter index, or null if the operation was cancelled by the user.</returns>
    public Tuple<string[], int> OpenMultiFileDialog( Tuple<string, string>[] filters, string defaultFolder, int defaultFilter, string caption )
    {
      var dlg = new OpenFileDialog
      {
        Multiselect = true,
        ShowReadOnly = false,
        CheckFileExists = true,
        DereferenceLinks = true
      };

      return ShowFileDialogImpl( dlg, filters, defaultFolder, defaultFilter, caption );
    }

    /// <summary>
    /// Displays a dialog for specifying a file to save to.
    /// </summary>
    /// <param name="filters">The file save filters including description and list of extensions; null to show all doc files.</param>
    /// <param name="defaultFileName">Default path name filled in by the user as the file to save.</param>
    /// <param name="defaultFilter">Zero-based index of the default save filter.</param>
    /// <param name="defaultFolder">The default folder; empty to use the currently selected folder.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <returns>A tuple containing the selected path and zero-based filter index, or null if the operation was cancelled by the user.</returns>
    public Tuple<string, int> SaveFileDialog( Tuple<string, string>[] filters, string defaultFileName, int defaultFilter, string defaultFolder, string caption )
    {
      var dlg = new SaveFileDialog
      {
        OverwritePrompt = true
      };

      // If path is not speified the dialog will use the folder
      if ( !string.IsNullOrWhiteSpace( defaultFileName ) )
      {
        dlg.FileName = defaultFileName;
      }

      var results = ShowFileDialogImpl( dlg, filters, defaultFolder, defaultFilter, caption );
      if ( results == null )
        return null;

      return new Tuple<string, int>( results.Item1[0], results.Item2 );
    }

    /// <summary>
    /// Displays a dialog for select a folder.
    /// </summary>
    /// <param name="allowNewFolder">True to allow user to create new folder.</param>
    /// <param name="defaultFolder">The default folder; empty to use the currently selected folder.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="description">The description for the folder selece dialog.</param>
    /// <returns>A full path of a folder to select, or null if dialog was cancelled.</returns>
    public string BrowseFolderDialog( bool allowNewFolder, string defaultFolder, string caption, string description )
    {
      var dlg = new SWF.FolderBrowserDialog
      {
        ShowNewFolderButton = allowNewFolder,
      };

      if ( !string.IsNullOrEmpty( description ) )
      {
        dlg.Description = description;
      }

      if ( !string.IsNullOrEmpty( defaultFolder ) )
      {
        dlg.SelectedPath = defaultFolder;
      }

      var activeWindow = GetActiveWindow();

      BeginInteraction( activeWindow );
      try
      {
        // The owner is looked up again after BeginInteraction so the Forms dialog gets a Win32
        // handle for the current active window.
        return dlg.ShowDialog( GetActiveWindow().GetWin32WindowForms() ) == SWF.DialogResult.OK ? dlg.SelectedPath : null;
      }
      finally
      {
        EndInteraction();
      }
    }

    /// <summary>
    /// Shows or hides the waiting cursor on all application windows.
    /// </summary>
    /// <param name="show">True to show waiting the cursor; false to hide.</param>
    public void ShowWaitingCursor( bool show )
    {
      // A null cursor lets each window fall back to its element cursors.
      Cursor cursor = show ? Cursors.Wait : null;

      foreach ( Window window in Application.Current.Windows )
      {
        window.Cursor = cursor;
      }
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Snapshot of the owner's visual state taken before a dialog so it can be put back afterwards.
    /// </summary>
    private struct ActionState
    {
      public Window Target;
      public Effect Effect;
      public CacheMode CacheMode;
      public Cursor Cursor;
      public bool ForceCursor;
    }

    #endregion

    #region Local Helpers

    private const string kDialogStyleName = "Style_DialogWindow";
    private const string kBorderlessDialogStyleName = "Style_BorderlessDialogWindow";

    private readonly IApplicationService m_appService = null;
    private readonly IDialogService m_dialogService = null;
    /// <summary>
    /// A stack, so nested dialogs restore owners in reverse order of dimming.
    /// </summary>
    private readonly Stack<ActionState> m_stateQueue = new Stack<ActionState>();
    private readonly Dictionary<Window, PopupFadeAnimationManager> m_animationManager = new Dictionary<Window, PopupFadeAnimationManager>();

    /// <summary>
    /// Extensions may be separated by semicolon, comma or space, e.g. "txt; csv,log".
    /// </summary>
    private static readonly char[] kSplitSeparators = new char[] { ';', ',', ' ' };

    /// <summary>
    /// Shows a message box (internal use).
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="buttons">The buttons (OK, Yes/No, Yes/No/Cancel).</param>
    /// <param name="image">The symbol (Information, Error, Warning, Question, None).</param>
    /// <param name="defaultResult">The default button (OK, Yes, No).</param>
    /// <param name="errorInfo">Any relevant error information.</param>
    /// <returns>The selected button.</returns>
    private MessageBoxResult ShowMessageImpl( string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, Exception errorInfo )
    {
      MessageBoxResult result;

      var activeWindow = GetActiveWindow();

      var viewModel = new MessageBoxViewModel( message, buttons, image, defaultResult, errorInfo );
      var dlgParams = new DialogParameters();
      dlgParams.SetTitle( m_appService.ProductName );
      dlgParams.SetViewModel( viewModel );

      dlgParams.Add( "ResizeMode", ResizeMode.NoResize );
      dlgParams.Add( "SizeToContent", SizeToContent.WidthAndHeight );
      dlgParams.Add( "OwnerWindow", activeWindow );
      dlgParams.Add( "WindowStyle", activeWindow.TryFindResource( kDialogStyleName ) );

      BeginInteraction( activeWindow );
      try
      {
        result = defaultResult;
        m_dialogService.ShowDialog( nameof( MessageBoxView ), dlgParams, ( dialogResult ) =>
        {
          // A dialog closed without a button (e.g. by the close box) maps to the mildest answer:
          // OK, No, or Cancel.
          if ( dialogResult.Result != ButtonResult.None )
          {
            result = dialogResult.Parameters.GetDialogResult( defaultResult );
          }
          else if ( buttons == MessageBoxButton.OK )
          {
            result = MessageBoxResult.OK;
          }
          else if ( buttons == MessageBoxButton.YesNo )
          {
            result = MessageBoxResult.No;
          }
          else
          {
            result = MessageBoxResult.Cancel;
          }
        }, "RENLETECDialog");
        return result;
      }
      finally
      {
        EndInteraction();
      }
    }

    /// <summary>
    /// Shows a popup message bubble (internal use).
    /// </summary>
    /// <param name="message">The message.</param>
    private void ShowPopupImpl( string message )
    {
      var window = GetActiveWindow();
      if ( window == null )
      {
        return;
      }

      PopupFadeAnimationManager animationManager;
      if ( !m_animationManager.TryGetValue( window, out animationManager ) )
      {
        animationManager = new PopupFadeAnimationManager( window );

        window.Closing += this.PopupOwner_Closing;

        m_animationManager.Add( window, animationManager );
      }

      animationManager.AddPopup( message, GetPopupDataTemplate( window ), UXCustomization.GetPopupFadeDuration( window ) );
    }

    /// <summary>
    /// Shows a modal dialog view with the specified view model (internal use).
    /// </summary>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="viewModel">The view model.</param>
    /// <param name="viewType">The view type.</param>
    /// <param name="defaultResult">The default result.</param>
    /// <param name="flags">The dialog service flags.</param>
    /// <returns>The result of the dialog.</returns>
    private int ShowDialogImpl( string caption, object viewModel, Type viewType, int defaultResult, ShowDialogFlags flags )
    {
      int dialogOutcome;

      var ownerWindow = GetActiveWindow();

      var parameters = new DialogParameters();
      parameters.SetTitle( string.IsNullOrEmpty( caption ) ? m_appService.ProductName : caption );
      parameters.SetViewModel( viewModel );

      bool resizable = (flags & ShowDialogFlags.Resizable) != 0;
      parameters.Add( "ResizeMode", resizable ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize );
      parameters.Add( "SizeToContent", SizeToContent.WidthAndHeight );
      parameters.Add( "EnableCloseButton", (flags & ShowDialogFlags.EnableCloseButton) != 0 );
      parameters.Add( "OwnerWindow", ownerWindow );
      parameters.Add( "ShowMaximized", (flags & ShowDialogFlags.ShowMaximized) != 0 );

      var styleName = (flags & ShowDialogFlags.UseBorderlessDialog) != 0 ? kBorderlessDialogStyleName : kDialogStyleName;
      parameters.Add( "WindowStyle", ownerWindow.TryFindResource( styleName ) );

      BeginInteraction( ownerWindow );
      try
      {
        dialogOutcome = defaultResult;
        m_dialogService.ShowDialog( viewType.Name, parameters, ( closed ) =>
        {
          dialogOutcome = closed.Parameters.GetDialogResult<int>( defaultResult );
        }, "RENLETECDialog" );
        return dialogOutcome;
      }
      finally
      {
        EndInteraction();
      }
    }

    /// <summary>
    /// Shows a modeless, maximized window hosting the specified view model (internal use).
    /// </summary>
    /// <param name="caption">The window caption.</param>
    /// <param name="viewModel">The view model.</param>
    /// <param name="windowType">The type of the hosting window.</param>
    private void ShowWindowImpl( string caption, object viewModel, Type windowType )
    {
      var windowParams = new DialogParameters();
      if ( !string.IsNullOrEmpty( caption ) )
      {
        windowParams.SetTitle( caption );
      }

      windowParams.SetViewModel( viewModel );
      // A null owner makes this window independent of whichever window is active.
      windowParams.Add( "OwnerWindow", null );
      windowParams.Add( "ShowMaximized", true );
      windowParams.Add( "ResizeMode", ResizeMode.CanResizeWithGrip );

      // The hosting window type's name selects the registered window; the content is resolved from
      // the parameters.
      m_dialogService.Show( null, windowParams, null, windowType.Name );
    }

    /// <summary>
    /// Displays a simple file pick dialog to the user with optional
    /// customization such as title, filters and initial directory.
    /// </summary>
    /// <param name="dlg">The dialog object to use.</param>
    /// <param name="filters">The extension filters including description and list of extensions; null to show all files.</param>
    /// <param name="defaultFolder">The default folder; null to use the currently selected folder.</param>
    /// <param name="defaultFilter">Zero-based index of the default extension filter (valid when filters specified).</param>
    /// <param name="caption">The dialog caption.</param>
    /// <returns>A tuple containing the selected paths and zero-based filter index, or null if the operation was cancelled by the user.</returns>
    private Tuple<string[], int> ShowFileDialogImpl( FileDialog dlg, Tuple<string, string>[] filters, string defaultFolder, int defaultFilter, string caption )
    {
      if ( !string.IsNullOrWhiteSpace( caption ) )
      {
        dlg.Title = caption;
      }

      int numFilters = filters != null ? filters.Length : 0;
      dlg.Filter = CreateFilter( filters );

      // The Win32 filter index is one-based; a defaultFilter of 0 becomes 1, and out-of-range
      // values leave the dialog's default.
      int idx = defaultFilter + 1;
      if ( (1 <= idx) && (idx <= numFilters) )
      {
        dlg.FilterIndex = idx;
      }

      if ( !string.IsNullOrWhiteSpace( defaultFolder ) )
      {
        dlg.InitialDirectory = defaultFolder;
      }

      dlg.AddExtension = true;
      dlg.ValidateNames = true;
      dlg.CheckPathExists = true;

      var activeWindow = GetActiveWindow();

      BeginInteraction( activeWindow );
      try
      {
        // A null dialog result (no decision) is treated as cancelled.
        var result = dlg.ShowDialog( activeWindow ).GetValueOrDefault();
        // The index is converted back to zero-based, e.g. FilterIndex 2 returns 1.
        return result ? new Tuple<string[], int>( dlg.FileNames, dlg.FilterIndex - 1 ) : null;
      }
      finally
      {
        EndInteraction();
      }
    }

    /// <summary>
    /// Finds the current active window either owned by the application, or null.
    /// </summary>
    /// <returns>
    /// A Window that represents the current active window if it is part of the calling application; otherwise, null.
    /// </returns>
    /// <remarks>
    /// If the active window is not a member of the application, use the application's main window.
    /// Note: if the result is null, the application is running without a user interface.
    /// </remarks>
    private Window GetActiveWindow()
    {
      // Only windows of this application count; if none is active the main window is used, which
      // may itself be null.
      var result = Application.Current?.Windows.OfType<Window>().Where( w => w.IsActive ).FirstOrDefault();

      if ( result == null )
      {
        // If no window is active use the app's main window
        result = Application.Current?.MainWindow;
      }

      return result;
    }

    /// <summary>
    /// Responsible for activating, disabling, cleaning up the active window.
    /// </summary>
    /// <param name="activeWindow">The Window that will be active during an interactive experience.</param>
    protected void BeginInteraction( Window activeWindow )
    {
      if ( activeWindow == null )
      {
        // Pushing the state ensures balanced calls to Begin/EndInteraction. 
        m_stateQueue.Push( new ActionState() );
        return;
      }

      var actionState = new ActionState()
      {
        Target = activeWindow,
        Effect = activeWindow.Effect,
        CacheMode = activeWindow.CacheMode,
        Cursor = activeWindow.Cursor,
        ForceCursor = activeWindow.ForceCursor,
      };

      m_stateQueue.Push( actionState );

      // This prevents the dialog from inheriting the owner's cursor.
      activeWindow.Cursor = null;
      activeWindow.ForceCursor = true;

      // Effect, storyboard and popup template fall back to settings on the main window when the
      // owner has none.
      var dialogEffect = UXCustomization.GetDialogBackgroundEffect( activeWindow ) ?? UXCustomization.GetDialogBackgroundEffect( Application.Current.MainWindow );

      if ( dialogEffect != null )
      {
        activeWindow.Effect = dialogEffect;
        // The owner is cached as a bitmap at 0.75 scale while dimmed, so the effect renders from a
        // cheaper snapshot.
        activeWindow.CacheMode = new BitmapCache( 0.75 ) { SnapsToDevicePixels = true };
      }

      var dialogEffectStoryboard = UXCustomization.GetDialogEffectStoryboard( activeWindow ) ?? UXCustomization.GetDialogEffectStoryboard( Application.Current.MainWindow );
      if ( dialogEffectStoryboard == null )
      {
        return;
      }

      dialogEffectStoryboard.Begin( activeWindow );
    }

    /// <summary>
    /// Responsible for unwinding changes made during BeginInteraction.
    /// </summary>
    /// <remarks>When logically ending follow with a call to Dispatcher.Yield/set_Cursor(null)
    /// to trigger a cursor evaluation which is based on the element currently under the mouse.</remarks>
    protected void EndInteraction()
    {
      // Unbalanced calls are ignored rather than throwing.
      if ( m_stateQueue.Count == 0 )
        return;

      var prevState = m_stateQueue.Pop();
      // Entries pushed for a null window carry no target and restore nothing.
      if ( prevState.Target == null )
        return;

      // The saved values are restored; the storyboard started in BeginInteraction is not stopped
      // here.
      prevState.Target.CacheMode = prevState.CacheMode;
      prevState.Target.Effect = prevState.Effect;
      prevState.Target.Cursor = prevState.Cursor;
      prevState.Target.ForceCursor = prevState.ForceCursor;
    }

    /// <summary>
    /// Constructs a filter expression in the form "desc (*.ext1;*.ext2) | *.ext1;*.ext2".
    /// </summary>
    /// <param name="filters">The extension filter pairs.</param>
    /// <returns>A filter expression string.</returns>
    private static string CreateFilter( Tuple<string, string>[] filters )
    {
      if ( filters == null )
        return string.Empty;

      var builder = new StringBuilder();
      foreach ( var pair in filters )
      {
        // Pairs missing a description or extensions are dropped; a null array yields an empty
        // filter, showing all files.
        if ( string.IsNullOrWhiteSpace( pair.Item1 ) || string.IsNullOrWhiteSpace( pair.Item2 ) )
          continue;

        var extensions = ConformExtensions( pair.Item2 );
        if ( (extensions == null) || (extensions.Length == 0) )
          continue;

        builder.AppendString( pair.Item1.Trim(), '|' );
        // For example ("Text", "txt;csv") yields "Text (*.txt,*.csv)|*.txt;*.csv", with '|'
        // between successive filters.
        builder.AppendFormat( " ({0})|{1}", string.Join( ",", extensions ), string.Join( ";", extensions ) );
      }

      return builder.ToString();
    }

    /// <summary>
    /// Validates and converts a string of extensions list into their proper wild card patterns.
    /// </summary>
    /// <param name="filterExtensions">A string containing one or more extensions delimited by semi-colon or comma.</param>
    /// <returns>An array of wildcard extension patterns or null of no valid extensions were detected.</returns>
    private static string[] ConformExtensions( string filterExtensions )
    {
      var extensions = filterExtensions.Split( kSplitSeparators, StringSplitOptions.RemoveEmptyEntries );
      if ( extensions == null )
        return null;

      var result = new List<string>( extensions.Length );
      foreach ( var extension in extensions )
      {
        // Path.GetExtension returns an extension only for entries containing a dot, so ".txt" or
        // "*.txt" pass and a bare "txt" is skipped.
        var theExtension = Path.GetExtension( extension );
        if ( !string.IsNullOrEmpty( theExtension ) )
        {
          // The extension is put on a "*" stem, e.g. ".txt" becomes "*.txt".
          result.Add( Path.ChangeExtension( "*", theExtension ) );
        }
      }

      // Null, not an empty array, signals that nothing usable was found.
      return result.Count == 0 ? null : result.ToArray();
    }

    /// <summary>
    /// Gets the data template for popups.
    /// </summary>
    /// <param name="window">The window that owns the popups.</param>
    /// <returns>The data template if found; and null otherwise.</returns>
    private static DataTemplate GetPopupDataTemplate( Window window )
    {
      var result = UXCustomization.GetPopupDataTemplate( window );
      if ( result == null )
      {
        result = UXCustomization.GetPopupDataTemplate( Application.Current.MainWindow );
      }

      return result;
    }

    /// <summary>
    /// Handles the Closing event of the popup owner window.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void PopupOwner_Closing( object sender, CancelEventArgs e )
    {
      // Window may not close, in which case we do not need to clear the renderers.
      if ( e.Cancel )
      {
        return;
      }

      var window = sender as Window;
      PopupFadeAnimationManager animationManager;

      if ( m_animationManager.TryGetValue( window, out animationManager ) )
      {
        animationManager.RemoveAll();
        m_animationManager.Remove( window );
      }
    }

    #endregion

    #region IInteractivityService (COM Interop) Members

    MessageBoxResult Rig.Interop.Com.IInteractivityService.ShowMessage( string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, string errorInfo )
    {
      // COM callers pass error text as a string; it is wrapped in an Exception only when
      // non-empty.
      var exception = !string.IsNullOrEmpty( errorInfo ) ? new Exception( errorInfo ) : null;
      return ShowMessage( message, buttons, image, defaultResult, exception );
    }

    void Rig.Interop.Com.IInteractivityService.ShowPopup( string message )
    {
      ShowPopup( message );
    }

    void Rig.Interop.Com.IInteractivityService.ShowWaitingCursor( bool show )
    {
      ShowWaitingCursor( show );
    }

    /// <summary>
    /// Displays a dialog for select a folder.
    /// </summary>
    /// <param name="allowNewFolder">True to allow user to create new folder.</param>
    /// <param name="defaultFolder">The default folder; empty to use the currently selected folder.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="description">The description for the folder selece dialog.</param>
    /// <returns>A full path of a folder to select, or null if dialog was cancelled.</returns>
    private string BrowseFolderDialogImpl( bool allowNewFolder, string defaultFolder, string caption, string description )
    {
      var dlg = new SWF.FolderBrowserDialog
      {
        ShowNewFolderButton = allowNewFolder,
      };

      if ( !string.IsNullOrEmpty( description ) )
      {
        dlg.Description = description;
      }

      if ( !string.IsNullOrEmpty( defaultFolder ) )
      {
        dlg.SelectedPath = defaultFolder;
      }

      var activeWindow = GetActiveWindow();

      BeginInteraction( activeWindow );
      try
      {
        return dlg.ShowDialog( GetActiveWindow().GetWin32WindowForms() ) == SWF.DialogResult.OK ? dlg.SelectedPath : null;
      }
      finally
      {
        EndInteraction();
      }
    }
    #endregion
  }

  internal class UpdateKeyBindingsEvent : Prism.Events.PubSubEvent<Renletec.Services.IKeyBindingService>
  {
  }
}
