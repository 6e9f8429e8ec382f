/*
 * Selects between list and grid layouts; List is the default (zero) value.
 */
namespace Renletec.Infrastructure.Interactivity
{
    public enum ListViewType
    {
        List,
        Grid
    }
}
