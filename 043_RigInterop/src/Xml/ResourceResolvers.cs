using Rig.Interop.Resources;
using System;

namespace Rig.Interop.Xml
{
    /// <summary>
    /// The version selects which stored revision of the resource is returned.
    /// </summary>
    public delegate MillBlockResource MillBlockResourceResolver(Guid libraryID, Guid resourceID, int version);

#if SHAPE_INSTANCE // the shape cluster is out of the build: ShapeInstance is missing (README)
    public delegate ShapeResource ShapeResourceResolver(Guid libraryID, Guid resourceID, int version);
#endif
}
