/*
 * Contract that gives callers a sequence of VersionInformation records.
 */
using System.Collections.Generic;

namespace Renletec.Common.Services
{
    public interface IVersionInfoProvider
    {
        IEnumerable<VersionInformation> VersionInfo { get; }
    }
}
