/*
 * Builds the selectable components of a component-selection page and turns their selection into
 * package plans. ComponentSelectionViewModel rebuilds one ComponentViewModel per package that has
 * a builder and a detected state on each UI refresh. It listens to each component's IsSelected so
 * the Next and Back commands are re-evaluated. ComponentViewModel compares the current selection
 * with whether the package was detected as present. It returns the plan for Install or Modify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WixToolset.BootstrapperApplicationApi;

using Renletec.BA.Common.Packaging;
using Renletec.Common.Utility;

namespace Renletec.BA.Common.ViewModels
{
  public class ComponentViewModel : ObservableObject
  {       
    /// <summary>
    /// Resolves the id through PackageRepository before delegating, so the other constructor
    /// receives the looked-up package.
    /// </summary>
    public ComponentViewModel(string packageId, PackageState state, StateViewModel model) 
      : this(PackageRepository.FindPackage(packageId), state, model)
    {
    }

    public ComponentViewModel(ManagedPackage package, PackageState state, StateViewModel model)
    {
      m_model = model;
      m_package = package;

      DisplayName = model.Application.GetPackageDisplayName(m_package.PackageId);

      IsSuperseded = PackageState.Superseded == state;
      InitialState = PackageState.Present == state;
      CanInstallComponent = true;

      // Components start selected exactly when the package was detected as present.
      m_isSelected = InitialState;
    }

    public string PackageId
    {
      get { return m_package.PackageId; }
    }

    public string DisplayName { get; protected set; }

    public string Description
    {
      get { return (m_package.Description); }
    }

    public bool InitialState { get; private set; }

    public virtual bool IsSelected
    {
      get { return (m_isSelected); }
      set
      {
        if (m_isSelected != value)
        {
          m_isSelected = value;
          NotifyPropertyChanged("IsSelected");
        }
      }
    }

    public bool CanInstallComponent { get; protected set; }

    public string ErrorMessage { get; protected set; }

    public bool IsSuperseded { get; protected set; }

    public StateViewModel ViewModel
    {
      get { return (m_model); }
    }

    /// <summary>
    /// Superseded components plan nothing. For Install, a selected component uses the package's
    /// Plan delegate with Present; an unselected one plans None. For Modify, Present is requested
    /// only when newly selected and Absent only when a present package is deselected; unchanged
    /// ones plan None. Other actions, or a missing Plan delegate, yield an empty array.
    /// </summary>
    public virtual ManagedPackagePlan[] PlanPackages(LaunchAction action)
    {
      if (IsSuperseded)
      {
        // ignore
        return Array.Empty<ManagedPackagePlan>();
      }

      ManagedPackagePlan plan = null;

      if (LaunchAction.Install == action)
      {
        if (IsSelected)
        {
            plan = m_package.Plan?.Invoke(ViewModel, RequestState.Present);
        }
        else
        {
            plan = new ManagedPackagePlan(
                PackageId,
                RequestState.None);
        }
      }
      else if (LaunchAction.Modify == action)
      {
        if (IsSelected)
        {
            if (!InitialState)
            {
                plan = m_package.Plan?.Invoke(ViewModel, RequestState.Present);
            }
            else
            {
                plan = new ManagedPackagePlan(
                    PackageId,
                    RequestState.None);
            }
        }
        else
        {
            if (InitialState)
            {
                plan = new ManagedPackagePlan(
                    m_package,
                    RequestState.Absent);
            }
            else
            {
                plan = new ManagedPackagePlan(
                    PackageId,
                    RequestState.None);
            }
        }
      }

      return plan != null ? new[] { plan } : Array.Empty<ManagedPackagePlan>();
    }

    private readonly StateViewModel m_model;

    private readonly ManagedPackage m_package;

    private bool m_isSelected;
  }

  public abstract class ComponentSelectionViewModel : WizardViewModel
  {
    protected ComponentSelectionViewModel(RootViewModel rootModel, int initialPage)
      : base(rootModel, initialPage)
    {
    }

    public IEnumerable<ComponentViewModel> Components
    {
      get { return (m_components); }
    }

    /// <summary>
    /// The list is cleared first so repeated refreshes do not duplicate entries. Packages with no
    /// detected state, or whose builder returns null, are skipped.
    /// </summary>
    protected void CreateComponents()
    {
      m_components.Clear();

      var packages = PackageRepository.Packages
          .Where(p => null != p.ViewModelBuilder);

      foreach (var package in packages)
      {
        PackageState state;
        if (RootModel.DetectedPackages.TryGetValue(package.PackageId, out state))
        {
          var comp = package.ViewModelBuilder(state, this);
          if (null != comp)
            m_components.Add(comp);
        }
      }
    }

    protected virtual void RefreshCommands()
    {
      RefreshNavigationCommand(NavigationCommandType.Next);
      RefreshNavigationCommand(NavigationCommandType.Back);
    }

    protected ComponentViewModel FindComponent(string packageId)
    {
      // Matching is exact and case-sensitive; returns null when no component has the id.
      return Components.FirstOrDefault(c => c.PackageId == packageId);
    }

    protected override void OnBusyChanged(bool isBusy)
    {
      RefreshCommands();
    }

    protected override void OnCanceledChanged(bool isCanceled)
    {
      RefreshCommands();
    }

    protected override void UIRefresh()
    {
      base.UIRefresh();

      CreateComponents();

      // Components are recreated on each refresh, so handlers are attached to the new objects. The
      // weak event manager does not keep old components alive through this subscription.
      foreach (var component in Components)
      {
        PropertyChangedEventManager.AddHandler(
            component,
            OnComponentSelectionChanged,
            PropertyExtensions.GetPropertyName<ComponentViewModel>(m => m.IsSelected));
      }

      NotifyPropertyChanged("Components");
    }

    private void OnComponentSelectionChanged(object s, PropertyChangedEventArgs e)
    {
      RefreshCommands();
    }

    private readonly List<ComponentViewModel> m_components = new List<ComponentViewModel>();
  }
}
