namespace Renletec.Style.Controls
{
    /// <summary>
    /// The window that hosts a dialog's content. Its look comes from the style the dialog service
    /// hands it (Style_DialogWindow or Style_BorderlessDialogWindow in Themes/Styles.xaml).
    /// </summary>
    public class BackgroundContentWindow : ChromelessWindow
    {
    }
}
