// Stand-in for Prism's MVVM helpers (Prism.Core and Prism.Wpf, not served by any registry here),
// written from the tree's callers: IActiveAware (004, 011, 020, 028), MvvmHelpers (004, 020, 028),
// the view-to-view-model registrations of 023 and the auto-wiring that 020's dialog service asks
// for.
using System;
using System.Collections.Generic;
using System.Windows;
using Prism.Ioc;

namespace Prism
{
    /// <summary>An object told whether it is active, such as a view in a region.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Prism.Common
{
    public static class MvvmHelpers
    {
        /// <summary>Runs the action on the view and on its DataContext, each when it is a <typeparamref name="T"/>.</summary>
        public static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }

            if (view is FrameworkElement element && element.DataContext is T viewModel)
            {
                action(viewModel);
            }
        }
    }
}

namespace Prism.Mvvm
{
    /// <summary>
    /// Finds a view's view model type: the one registered for the view, else by name
    /// (X.Views.FooView gives X.ViewModels.FooViewModel, in the view's assembly).
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> s_viewModels = new Dictionary<Type, Type>();

        public static void Register<TView, TViewModel>()
        {
            lock (s_viewModels)
            {
                s_viewModels[typeof(TView)] = typeof(TViewModel);
            }
        }

        /// <summary>Sets the view model made by the container, when one is found.</summary>
        internal static void AutoWireViewModel(object view, Action<object> setDataContext)
        {
            var viewType = view.GetType();
            Type viewModelType;
            lock (s_viewModels)
            {
                s_viewModels.TryGetValue(viewType, out viewModelType);
            }

            if (viewModelType == null)
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                name += name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
                viewModelType = viewType.Assembly.GetType(name);
            }

            if (viewModelType != null)
            {
                setDataContext(ContainerLocator.Container.Resolve(viewModelType));
            }
        }
    }

    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool?)e.NewValue == true && d is FrameworkElement element)
            {
                ViewModelLocationProvider.AutoWireViewModel(element, viewModel => element.DataContext = viewModel);
            }
        }
    }
}
