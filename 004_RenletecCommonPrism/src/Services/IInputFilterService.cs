/*
 * Pairs add and remove methods for UI elements used as input sources and for key input filters.
 */
namespace Renletec.Common.Prism.Services
{
    using System.Windows;

    public interface IInputFilterService
    {
        void AddInputSource(UIElement source);

        void RemoveInputSource(UIElement source);

        void AddInputFilter(IKeyInputFilter filter);

        void RemoveInputFilter(IKeyInputFilter filter);
    }
}
