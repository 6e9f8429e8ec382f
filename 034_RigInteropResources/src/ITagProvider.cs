namespace Rig.Interop.Resources;

using System.Collections.Generic;

/// <summary>
/// A resource that carries name/value tags (see WellKnownTagNames).
/// </summary>
public interface ITagProvider
{
    IEnumerable<KeyValuePair<string, string>> Tags { get; }
}
