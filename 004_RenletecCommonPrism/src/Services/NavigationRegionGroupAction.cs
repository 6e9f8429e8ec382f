/*
 * Lists the actions on a region group (enable, disable, expand, collapse, popup), followed by
 * values naming group states.
 */
namespace Renletec.Common.Prism.Services
{
    public enum NavigationRegionGroupAction
    {
        EnableGroup,
        DisableGroup,
        ExpandGroup,
        CollapseGroup,
        PopupGroup,
        GroupExpanded,
        GroupCollapsed,
        GroupEmpty,
        GroupNotEmpty
    }
}
