/*
 * Shows a chromeless window whose text box displays the message given to the constructor, which
 * must run InitializeComponent first so that txtError exists.
 */
using System.Windows;
using System.Windows.Controls;
using Renletec.Activator.Resources;
using Renletec.Style.Controls;

namespace Renletec.Activator
{
    /// <summary>
    /// Interaction logic for ActivationDialog.xaml
    /// </summary>
    public partial class ActivationDialog : ChromelessWindow
    {
        #region --Public--

        public ActivationDialog(string errorMessage)
        {
            InitializeComponent();
            txtError.Text = errorMessage;
        }
        #endregion
    }
}
