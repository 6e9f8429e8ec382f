/*
 * Base user control that implements Prism's active awareness: the IsActive flag is forwarded to
 * the view that a subclass returns from GetView and to that view's view model, then announced
 * through IsActiveChanged.
 */
using Prism.Common;
using Prism.DryIoc;
using Prism.Ioc;
using System;
using System.Windows.Controls;

namespace Renletec.Infrastructure.Interactivity
{
  public abstract class SettingsControlBase : UserControl, Prism.IActiveAware
  {
    #region Public events

    /// <summary>
    /// Event indicating the <see cref="SettingsControlBase.IsActive"/> has been changed.
    /// </summary>
    public event EventHandler IsActiveChanged;

    #endregion

    #region IActiveAware Members

    private bool m_isActive = false;

    public bool IsActive
    {
      set
      {
        // Assigning the current value again does nothing: no forwarding and no event.
        var isActiveChanged = (m_isActive != value);
        m_isActive = value;

        if (isActiveChanged)
        {
          MvvmHelpers.ViewAndViewModelAction<Prism.IActiveAware>(this.GetView(), a => a.IsActive = m_isActive);
          IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }
      }

      get
      {
        return m_isActive;
      }
    }

    #endregion

    #region Implementation details

    protected abstract object GetView();

    #endregion
  }
}
