namespace Rig.Module.Kobra.UI.Com
{
    /// <summary>
    /// The object kinds
    /// </summary>
    internal enum ObjectKind
    {
        /// <summary>
        /// Values run from zero in declaration order, so inserting or reordering members shifts
        /// every later number.
        /// </summary>
        kObjectUnknown,
        kObjectIsFoot,
        kObjectIsFoam,
        kObjectIsInsole,
        kObjectIsShape
    }
}
