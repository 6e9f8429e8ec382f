/*
 * Lets an implementer expose its sort order as a list of SortDescription entries.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Renletec.Common.Data
{
    public interface ISupportsSorting
    {
        IList<SortDescription> SortDescriptions { get; }
    }
}
