/*
 * Bit flags for ShowDialog that combine with |; Resizable and UseBorderlessDialog are aliases that
 * share their bits.
 */
namespace Renletec.Common.Prism.Services
{
    using System;

    [Flags]
    public enum ShowDialogFlags
    {
        EnableCloseButton   = 0x0001,
        EnableResize        = 0x0002,
        ShowMaximized       = 0x0004,
        Borderless          = 0x0008,

        Resizable           = EnableResize,
        UseBorderlessDialog = Borderless,
    }
}
