/*
 * Lets an object answer with a bool whether navigation to a target zone may go ahead.
 */
namespace Renletec.Common.Prism.Services
{
    public interface IConfirmZoneNavigationRequest
    {
        bool ConfirmNavigationRequest(string targetZoneID);
    }
}
