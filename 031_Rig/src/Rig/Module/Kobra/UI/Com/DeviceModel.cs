namespace Rig.Module.Kobra.UI.Com
{
    /// <summary>
    /// The device models.
    /// </summary>
    internal enum DeviceModel
    {
        /// <summary>
        /// Models are bit flags, so zero means no model and values can be combined.
        /// </summary>
        kModelUnknown = 0,
        kModelStitch = 1 << 0,
        kModelKobra = 1 << 1,
    }
}
