/*
 * Contract for a dialog view that closes itself, optionally with a MessageBoxResult.
 */
using System.Windows;

namespace Renletec.BA.Common.Interactivity
{
    public interface IDialog
    {
        void CloseDialog();
        void EndDialog(MessageBoxResult result);
    }
}
