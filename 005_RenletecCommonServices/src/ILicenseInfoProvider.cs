/*
 * Contract that gives callers a sequence of LicenseInformation records.
 */
using System.Collections.Generic;

namespace Renletec.Common.Services
{
    public interface ILicenseInfoProvider
    {
        IEnumerable<LicenseInformation> Licenses { get; }
    }
}
