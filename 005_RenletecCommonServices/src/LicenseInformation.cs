namespace Renletec.Common.Services
{
    /// <summary>
    /// One licence, as an <see cref="ILicenseInfoProvider"/> lists it. Nothing in the program
    /// provides or reads licences, so it carries no members.
    /// </summary>
    public class LicenseInformation
    {
    }
}
