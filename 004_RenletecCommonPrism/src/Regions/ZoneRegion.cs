using Renletec.Common.Utility;
using Prism.Common;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Renletec.Common.Prism.Regions
{
    /// <summary>
    /// A region whose views and active views live in two FastViewsCollection instances. Active
    /// views are kept a subset of Views: Activate requires membership, and Remove and RemoveAll
    /// drop the active entry too. IEditableObject lets callers wrap many changes in BeginEdit and
    /// EndEdit.
    /// </summary>
    internal class ZoneRegion : ObservableObject, IRegion, INavigateAsync, System.ComponentModel.IEditableObject
    {
        #region Constants

        private static readonly System.ComponentModel.PropertyChangedEventArgs kContextArgs = PropertyExtensions.CreateEventArgs<ZoneRegion>(o => o.Context);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kNameArgs = PropertyExtensions.CreateEventArgs<ZoneRegion>(o => o.Name);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kRegionManagerArgs = PropertyExtensions.CreateEventArgs<ZoneRegion>(o => o.RegionManager);

        #endregion

        #region Fields

        private object m_context;
        private string m_name;
        private IRegionManager m_regionManager;

        private readonly FastViewsCollection m_views = new FastViewsCollection();
        private readonly FastViewsCollection m_activeViews = new FastViewsCollection();
        /// <summary>
        /// Maps view names to views. Unnamed views are absent, and each name may be used only once.
        /// </summary>
        private readonly Dictionary<string, object> m_viewNameIndex = new Dictionary<string, object>();

        #endregion

        #region Ctor

        public ZoneRegion()
        {
            Behaviors = new RegionBehaviorCollection(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the active views from the region.
        /// </summary>
        public IViewsCollection ActiveViews
        {
            get { return m_activeViews; }
        }


        public IRegionBehaviorCollection Behaviors { get; private set; }


        /// <summary>
        /// Gets or sets the context for the region. This context can be used by the user to share context with the items of the region.
        /// </summary>
        public object Context
        {
            get { return m_context; }
            set
            {
                if (m_context != value)
                {
                    m_context = value;
                    NotifyPropertyChanged(nameof(Context));
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the region.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            // A name can be set only once. The first value must not be null or empty, or
            // ArgumentException is thrown. Assigning the same name again passes and notifies
            // again. Any other later value throws InvalidOperationException, null included.
            set
            {
                // Prevent setting the region name twice.
                if (m_name != null && m_name != value)
                {
                    throw new InvalidOperationException();
                }
                else if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException();
                }

                m_name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }


        /// <summary>
        /// Gets or sets the <see cref="IRegionNavigationService"/> associated with this instance.
        /// </summary>
        /// <value>The navigation service.</value>
        public IRegionNavigationService NavigationService { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IRegionManager"/> associated with this instance.
        /// </summary>
        public IRegionManager RegionManager
        {
            get { return m_regionManager; }
            set
            {
                if (m_regionManager != value)
                {
                    m_regionManager = value;
                    NotifyPropertyChanged(nameof(RegionManager));
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Comparison{Object}"/> to use when sorting the views.
        /// </summary>
        public Comparison<object> SortComparison
        {
            get { return m_views.SortComparison; }
            // The comparison goes to both collections so active views sort in the same order as
            // all views. The getter reads it from Views only.
            set
            {
                m_views.SortComparison = value;
                m_activeViews.SortComparison = value;
            }
        }



        /// <summary>
        /// Gets the collection of all the views in the region.
        /// </summary>
        public IViewsCollection Views
        {
            get { return m_views; }
        }

        #endregion

        #region Funcs

        /// <summary>
        /// Activates a specific view.
        /// </summary>
        /// <param name="view">View to activate.</param>
        public void Activate(object view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            if (!m_views.Contains(view))
                throw new ArgumentException("view");

            // Activating a view that is already active does nothing.
            if (!m_activeViews.Contains(view))
                m_activeViews.Add(view);
        }

        /// <summary>
        /// Adds a new view to the region.
        /// </summary>
        /// <param name="view">The content to add.</param>
        /// <returns>The <see cref="IRegionManager"/> that was used to register the region. This
        /// can be used to create a region manager scope. You can also resolve views using this service.</returns>
        public IRegionManager Add(object view)
        {
            return Add(view, null, false);
        }

        /// <summary>
        /// Adds a new view to the region.
        /// </summary>
        /// <param name="view">The content to add.</param>
        /// <param name="viewName">The name of the view. This can be used to retrieve it later by calling <see cref="IRegion.GetView"/>.</param>
        /// <returns>The <see cref="IRegionManager"/> that was used to register the region. This can be
        /// used to create a region manager scope. You can also resolve views using this service.</returns>
        /// <exception cref="InvalidOperationException">An exception is thrown if the viewName is used more than once in the same region.</exception>
        /// <exception cref="ArgumentException"><paramref name="viewName">viewName</paramref> is <see langword="null"/> or an empty string ("").</exception>
        public IRegionManager Add(object view, string viewName)
        {
            // A named Add refuses a null or empty name. The unnamed overload passes null, which
            // skips the name index.
            if (string.IsNullOrEmpty(viewName))
                throw new ArgumentException(nameof(viewName));

            return Add(view, viewName, false);
        }

        /// <summary>
        /// Adds a new view to the region.
        /// </summary>
        /// <param name="view">The content to add.</param>
        /// <param name="viewName">The name of the view. This can be used to retrieve it later by calling <see cref="IRegion.GetView"/>.</param>
        /// <param name="createRegionManagerScope">Indicates whether or not to create a new region manager scope for this view. The created region manager can be retrieved by calling <see cref="global::Prism.Regions.RegionManager.GetRegionManager"/> on the view.</param>
        /// <returns>The <see cref="IRegionManager"/> that was used to register the region. This
        /// can be used to create a region manager scope. You can also resolve views using this service.</returns>
        /// <exception cref="InvalidOperationException">An exception is thrown if the viewName is used more than once in the same region.</exception>
        public IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            // With createRegionManagerScope, the view gets a child manager created from
            // RegionManager, which must then be non-null. Otherwise the view shares this region's
            // manager.
            IRegionManager scopedRegionManager = createRegionManagerScope ? RegionManager.CreateRegionManager() : this.RegionManager;

            // Adding the same view instance twice throws. A duplicate name also throws before
            // anything is stored, so either failure leaves Views unchanged.
            if (m_views.Contains(view))
                throw new InvalidOperationException();

            if (!string.IsNullOrEmpty(viewName))
            {
                if (m_viewNameIndex.ContainsKey(viewName))
                    throw new InvalidOperationException("View name is not unique");

                m_viewNameIndex.Add(viewName, view);
            }

            // Only dependency objects can carry the attached manager; other views are stored
            // without one.
            if (view is DependencyObject dependencyObject)
                global::Prism.Regions.RegionManager.SetRegionManager(dependencyObject, scopedRegionManager);
            m_views.Add(view);
            return scopedRegionManager;
        }

        /// <summary>
        /// Deactivates a specific view.
        /// </summary>
        /// <param name="view">View instance to deactivate.</param>
        public void Deactivate(object view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            if (!m_views.Contains(view))
                throw new ArgumentException("view");

            // Deactivating a view that is not active does nothing.
            if (m_activeViews.Contains(view))
                m_activeViews.Remove(view);
        }

        /// <summary>
        /// Returns a view from the collection of the views that was added to the region using the view name.
        /// </summary>
        /// <param name="viewName">Name used to register the view.</param>
        /// <returns>The view instance.</returns>
        /// <exception cref="ArgumentException"><paramref name="viewName">viewName</paramref> is <see langword="null"/> or an empty string ("").</exception>
        public object GetView(string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
                throw new ArgumentException(nameof(viewName));

            // An unknown name returns null rather than throwing.
            if (!m_viewNameIndex.TryGetValue(viewName, out object view))
                return null;

            return view;
        }


        /// <summary>
        /// Removes the specified view from the region.
        /// </summary>
        /// <param name="view">The view to remove.</param>
        public void Remove(object view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            if (!m_views.Contains(view))
                throw new ArgumentException("view");


            m_activeViews.Remove(view);

            // The name is found by scanning the index for this exact instance. An unnamed view
            // finds no key and skips the removal.
            var viewKVP = m_viewNameIndex.Where(kv => kv.Value == view);
            var viewKey = viewKVP.Select(kv => kv.Key).FirstOrDefault();

            if (!string.IsNullOrEmpty(viewKey))
            {
                m_viewNameIndex.Remove(viewKey);
            }

            m_views.Remove(view);
            // The attached manager is cleared only when it is this region's own, so a scoped
            // manager created by Add stays on the view.
            if (view is DependencyObject dependencyObject)
            {
                if (global::Prism.Regions.RegionManager.GetRegionManager(dependencyObject) == this.RegionManager)
                    dependencyObject.ClearValue(global::Prism.Regions.RegionManager.RegionManagerProperty);
            }
        }


        public void RemoveAll()
        {
            // Active views and names are cleared first. Attached managers are cleared before Views
            // is emptied, because the loop walks Views.
            m_activeViews.Clear();
            m_viewNameIndex.Clear();

            foreach (var view in m_views)
            {
                if (view is DependencyObject dependencyObject)
                {
                    if (global::Prism.Regions.RegionManager.GetRegionManager(dependencyObject) == this.RegionManager)
                        dependencyObject.ClearValue(global::Prism.Regions.RegionManager.RegionManagerProperty);
                }
            }
            m_views.Clear();
        }

        /// <summary>
        /// Requests navigation to the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="navigationCallback">The callback to execute when the navigation request is completed.</param>
        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(target, navigationCallback, null);
        }

        /// <summary>
        /// Requests navigation to the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="navigationCallback">The callback to execute when the navigation request is completed.</param>
        /// <param name="navigationParameters">The navigation parameters specific to the navigation request.</param>
        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            NavigationService.RequestNavigate(target, navigationCallback, navigationParameters);
        }

        public void BeginEdit()
        {
            // Edits open on both collections and are closed on both by EndEdit.
            m_views.BeginEdit();
            m_activeViews.BeginEdit();
        }

        public void EndEdit()
        {
            m_views.EndEdit();
            m_activeViews.EndEdit();
        }

        /// <summary>
        /// Changes made during an edit cannot be rolled back; only EndEdit closes an edit.
        /// </summary>
        public void CancelEdit()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
