/*
 * Keeps a browsable view of the current context order's productions, and its selection decides
 * which production the context loads. It subscribes on the UI thread to client, order and
 * production events. Client and order events that pass their filter and match this context rebind
 * the list, and production events refresh it or select a newly created item. Moving the current
 * item loads that production into the context and re-queries the Open and ChangePriority commands.
 * Selection tracking is attached in InitializeContext and detached in ShutdownContext. Dispose
 * releases the collection view.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Renletec.Common.Data;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Services;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure;
using Prism.Commands;
using Prism.Events;

namespace Renletec.Module.CompactView.ViewModels
{
  public sealed class ProductionsBrowserViewModel : ContextViewModel, IDisposable
  {
    #region Private Members

    /// <summary>
    /// Stored so that UnubscribeEvents removes exactly these subscriptions; each token is set back
    /// to null afterwards.
    /// </summary>
    SubscriptionToken _tokenClientEvent;
    SubscriptionToken _tokenOrderEvent;
    SubscriptionToken _tokenProductionEvent;

    readonly DelegateCommand _cmdOpenProduction;
    readonly DelegateCommand _cmdRefresh;
    readonly DelegateCommand<bool?> _cmdChangePriority;

    /// <summary>
    /// Backing view for Productions; rebound to Context.OrderProductions on client and order
    /// events, then disposed and set to null in Dispose.
    /// </summary>
    RebindableListCollectionView<ProductionItem> _productions = new RebindableListCollectionView<ProductionItem>();

    #endregion

    public ProductionsBrowserViewModel(IEntityEditor productionEditor, ContextManager context, IEventAggregator eventAggregator, IInteractivityService interactivityService)
      : base(context, eventAggregator, interactivityService)
    {
      ProductionEditor = productionEditor;
      _cmdOpenProduction = new DelegateCommand(OnOpenProductionExecute, OnOpenProductionCanExecute);
      _cmdRefresh = new DelegateCommand(OnRefreshExecute);
      _cmdChangePriority = new DelegateCommand<bool?>(OnChangePriorityExecute, OnChangePriorityCanExecute);
    }

    #region Public Properties

    public ICollectionView Productions => _productions;

    public IEntityEditor ProductionEditor { get; private set; }

    public ICommand OpenProductionCommand => _cmdOpenProduction;
    public ICommand RefreshCommand => _cmdRefresh;
    public ICommand ChangePriorityCommand => _cmdChangePriority;

    #endregion

    #region Context Members

    protected override void SubscribeEvents()
    {
      // The third argument is Prism's keepSubscriberReferenceAlive: the client subscription holds
      // this view model weakly, while the order and production ones hold it strongly until they
      // are unsubscribed.
      _tokenClientEvent = EventAggregator.GetEvent<ContextManagerClientEvent>().Subscribe(OnClientAction, ThreadOption.UIThread, false, OnFilterClientAction);
      _tokenOrderEvent = EventAggregator.GetEvent<ContextManagerOrderEvent>().Subscribe(OnOrderAction, ThreadOption.UIThread, true, OnFilterOrderAction);
      _tokenProductionEvent = EventAggregator.GetEvent<ContextManagerProductionEvent>().Subscribe(OnProductionAction, ThreadOption.UIThread, true);
      base.SubscribeEvents();
    }

    protected override void UnubscribeEvents()
    {
      EventAggregator.GetEvent<ContextManagerClientEvent>().Unsubscribe(_tokenClientEvent);
      EventAggregator.GetEvent<ContextManagerOrderEvent>().Unsubscribe(_tokenOrderEvent);
      EventAggregator.GetEvent<ContextManagerProductionEvent>().Unsubscribe(_tokenProductionEvent);
      _tokenClientEvent = null;
      _tokenOrderEvent = null;
      _tokenProductionEvent = null;
      base.UnubscribeEvents();
    }

    protected override void InitializeContext()
    {
      base.InitializeContext();
      // CurrentChanged is handled only between InitializeContext and ShutdownContext, so selection
      // changes outside that span load nothing.
      _productions.CurrentChanged += OnSelectionChanged;
    }

    protected override void ShutdownContext()
    {
      _productions.CurrentChanged -= OnSelectionChanged;
      base.ShutdownContext();
    }

    void OnClientAction(ContextManagerEventArgs e)
    {
      // Returns early unless the event passes IsSynchronizedWithContextClient for this view model.
      if (!e.IsSynchronizedWithContextClient(this))
        return;

      RefreshProductionList();
    }

    [SuppressMessage("ReSharper", "ArrangeRedundantParentheses")]
    static bool OnFilterClientAction(ContextManagerEventArgs e)
    {
      // Lets through Created, Changed, Copied, Deleted, BatchFinish and Dependents; any other
      // client action never reaches OnClientAction.
      return (e.Action == EntityAction.Created || e.Action == EntityAction.Changed || e.Action == EntityAction.Copied) ||
        (e.Action == EntityAction.Deleted || e.Action == EntityAction.BatchFinish) ||
        (e.Action == EntityAction.Dependents);
    }

    void OnOrderAction(ContextManagerEventArgs e)
    {
      // Only when production belongs to context Orders
      if (!e.IsSynchronizedWithContextOrder(this))
        return;
      RefreshProductionList();
    }

    [SuppressMessage("ReSharper", "ArrangeRedundantParentheses")]
    static bool OnFilterOrderAction(ContextManagerEventArgs e)
    {
      // Simple predicate to filter out order actions of intereset
      return (e.Action == EntityAction.Created || e.Action == EntityAction.Changed) ||
        (e.Action == EntityAction.Deleted || e.Action == EntityAction.Saved);
    }

    void OnProductionAction(ContextManagerEventArgs e)
    {
      // Only if production belongs to this context
      if (!e.IsSynchronizedWithContextProduction(this))
        return;

      // If changed, refresh production list and let selection
      // be handle by selection changed
      if (e.Action == EntityAction.Changed || e.Action == EntityAction.Moved || e.Action == EntityAction.Saved)
      {
        // Refreshes the existing view in place instead of rebinding it. Any resulting selection
        // change is handled by OnSelectionChanged. Commands are re-queried because the current
        // item's state, such as Priority, may have changed.
        _productions.Refresh();
        UpdateCommands();
        return;
      }

      // Select created production
      if (e.Action == EntityAction.Created)
      {
        // The selection moves only when the created production is not already current. The target
        // position is the index of e.UidEntity in Context.OrderProductions, which avoids reloading
        // an item that is already selected.
        var orgin = _productions.CurrentItem as ProductionItem;
        if (orgin == null || orgin.Uid != e.UidEntity)
          _productions.MoveCurrentToPosition(Context.OrderProductions.IndexOfItem(e.UidEntity));
      }
    }

    void OnSelectionChanged(object sender, EventArgs e)
    {
      // With no current item nothing is loaded, but commands are still re-queried, so Open and
      // ChangePriority turn off.
      var origin = _productions.CurrentItem as ProductionItem;
      if (origin != null)
        Context.LoadProduction(origin.Uid);
      UpdateCommands();
    }
    #endregion

    void UpdateCommands()
    {
      _cmdOpenProduction.RaiseCanExecuteChanged();
      _cmdChangePriority.RaiseCanExecuteChanged();
    }

    void RefreshProductionList()
    {
      // Rebinds the view to the order's productions. When no production is loaded (UidProduction
      // is Guid.Empty), the first item is made current, and through OnSelectionChanged that also
      // loads it into the context.
      _productions.Bind(Context.OrderProductions, false);

      // Force selection
      if (Context.UidProduction == Guid.Empty)
        _productions.MoveCurrentToFirst();
    }

    void OnOpenProductionExecute()
    {
      // -----------
      // Open Production
      // -----------
      ProductionEditor.OpenCommand.Execute(null);
    }

    bool OnOpenProductionCanExecute()
    {
      // Requires a current item as well as the editor's own CanExecute, so Open stays disabled on
      // an empty list.
      return _productions.CurrentItem != null && ProductionEditor != null && ProductionEditor.OpenCommand != null && ProductionEditor.OpenCommand.CanExecute(null);
    }

    /// <summary>
    /// A null parameter does nothing. After a change, commands are re-queried so that the button
    /// for the new state disables and the other one enables.
    /// </summary>
    void OnChangePriorityExecute(bool? highPriority)
    {
      if (highPriority == null) return;
      var current = _productions.CurrentItem as ProductionItem;
      if (current != null) Context.ChangePriority(current, highPriority.Value);
      UpdateCommands();
    }

    bool OnChangePriorityCanExecute(bool? highPriority)
    {
      var current = _productions.CurrentItem as ProductionItem;
      if (highPriority == null || current == null) return false;
      // Enabled only when the request differs from the current state, where Priority 0 means not
      // high. Example: with Priority 0 and true, !(false == true) gives enabled; with Priority 3
      // and true, !(true == true) gives disabled.
      return !((current.Priority != 0) == highPriority.Value);
    }

    void OnRefreshExecute()
    {
      _productions.Refresh();
    }

    public void Dispose()
    {
      // The null check and reset make a second Dispose call do nothing.
      if (_productions != null)
      {
        _productions.Dispose();
        _productions = null;
      }
    }
  }
}
