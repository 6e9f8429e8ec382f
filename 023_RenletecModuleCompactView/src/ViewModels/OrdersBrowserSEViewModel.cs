/*
 * Adds delete and copy commands to the order browser. Both forward to the inherited order editor's
 * own DeleteCommand and CopyCommand, and the copy-order shortcut is pointed at the copy command.
 * Each order action that gets through refreshes the exposed Order property and both commands'
 * enabled state. The filter override drops Changed actions and leaves every other action to the
 * base filter.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Interactivity.Accessibility;
using Renletec.Services;
using Prism.Commands;
using Prism.Events;

namespace Renletec.Module.CompactView.ViewModels
{
  public class OrdersBrowserSEViewModel : OrdersBrowserViewModel
  {
    #region Static

    /// <summary>
    /// Built once and reused for every Order notification instead of being created on each order
    /// action.
    /// </summary>
    static readonly PropertyChangedEventArgs kOrderArgs = PropertyExtensions.CreateEventArgs<OrdersBrowserSEViewModel>(m => m.Order);

    #endregion

    #region Private Members

    readonly DelegateCommand m_cmdDeleteCommand;
    readonly DelegateCommand m_cmdCopyCommand;

    #endregion

    /// <summary>
    /// The base constructor receives the same services in a different order; listManager is only
    /// stored here and not passed to the base.
    /// </summary>
    public OrdersBrowserSEViewModel(IEntityEditor orderEditor, ListManager listManager, ContextManager context, IEventAggregator eventAggregator, IKeyBindingService keyService, IInteractivityService interactivityService)
      : base(orderEditor, context, eventAggregator, interactivityService, keyService)
    {
      ListManager = listManager;

      // Commands
      m_cmdDeleteCommand = new DelegateCommand(OnDeleteExecute, OnDeleteCanExecute);
      // CopyOrderCommand reads this field in the shortcut wiring below, so both commands must
      // exist before that step runs.
      m_cmdCopyCommand = new DelegateCommand(OnCopyExecute, OnCopyCanExecute);

      // Shortcuts
      if (keyService?.Shortcut["QuickAction.CopyOrder"]?.Command is ShortcutZoneAwareCommand zoneAwareCommand)
        zoneAwareCommand.SetTargetCommand(CopyOrderCommand);
    }

    #region Public Properties

    /// <summary>
    /// Read through to the context on each access, so a bound view sees a new order only once
    /// kOrderArgs is raised in OnOrderAction.
    /// </summary>
    public OrderEntity Order => Context.Order;
    
    public ICommand DeleteOrderCommand => m_cmdDeleteCommand;
    public ICommand CopyOrderCommand => m_cmdCopyCommand;

    public ListManager ListManager { get; private set; }

    #endregion

    #region Event Overrides

    protected override void OnOrderAction(ContextManagerEventArgs e)
    {
      base.OnOrderAction(e);

      // Notify order
      NotifyPropertyChanged(kOrderArgs);

      // The editor's commands may change state with the order, so both wrappers re-query
      // CanExecute; without this the bound buttons keep their old enabled state.
      m_cmdDeleteCommand.RaiseCanExecuteChanged();
      m_cmdCopyCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Returning false drops Changed actions before OnOrderAction runs; every other action is
    /// decided by the base filter.
    /// </summary>
    protected override bool OnFilterOrderAction(ContextManagerEventArgs e)
    {
      // Skip Location changes
      if (e.Action == EntityAction.Changed)
        return false;

      return base.OnFilterOrderAction(e);
    }

    #endregion

    #region Command Methods

    /// <summary>
    /// Disabled when there is no editor or it has no delete command; otherwise it mirrors that
    /// command's CanExecute with a null parameter.
    /// </summary>
    bool OnDeleteCanExecute()
    {
      return OrderEditor != null
        && OrderEditor.DeleteCommand != null
        && OrderEditor.DeleteCommand.CanExecute(null);
    }

    void OnDeleteExecute()
    {
      OrderEditor.DeleteCommand.Execute(null);
    }
    
    bool OnCopyCanExecute()
    {
      return OrderEditor != null
        && OrderEditor.CopyCommand != null
        && OrderEditor.CopyCommand.CanExecute(null);
    }

    /// <summary>
    /// Passes null, the same parameter OnCopyCanExecute uses when asking the editor's command.
    /// </summary>
    void OnCopyExecute()
    {
      OrderEditor.CopyCommand.Execute(null);
    }

    #endregion
  }
}
