using Renletec.Common.Params;
using Rig.Interop;

namespace Renletec.Module.Digitizer.ViewModels
{
    /// <summary>
    /// Gives the hardware manager a DigitizerViewModel for each digitizer in the "RT_Digitizers"
    /// scope; null for any other device or scope.
    /// </summary>
    public sealed class DigitizerViewModelFactory : IDeviceViewModelFactory
    {
        private readonly MeasurementsViewModel m_rootModel;

        public DigitizerViewModelFactory(MeasurementsViewModel rootModel)
        {
            m_rootModel = rootModel;
        }

        public IDeviceViewModel CreateViewModel(Device device, string scope)
        {
            return (device is DigiDevice digitizer && HardwareScopes.kRTDigitizers == scope)
                ? new DigitizerViewModel(digitizer, m_rootModel) : null;
        }
    }
}
