using System.Linq;

namespace Renletec.Cml
{
    /// <summary>
    /// Product IDs used by RENLETEC to manage which RENLETEC product the customer has a valid license from
    /// </summary>
    static class LicenseConstants
    {
        /// <summary>
        /// Only licenses carrying this firm code are considered when choosing which error to
        /// report.
        /// </summary>
        public const uint RENLETEC_FIRM_CODE = 101852;   // RENLETEC Firm Number

        /// <summary>
        /// Only the main and SE product codes cause a license's error to be reported at startup.
        /// </summary>
        public const uint RENLETEC_MAIN_PIO = 101;
        public const uint RALMELOR_PIO = 102;
        public const uint RENLETEC_PRINT_SERVER_PIO = 103;

        public const uint RENLETEC_MCS_PIO = 201;
        public const uint RENLETEC_MODELER_PIO = 202;
        public const uint RENLETEC_LEGACY_IMPORT_PIO = 203;
        public const uint RENLETEC_OW_IMPORT_PIO = 205;

        public const uint RENLETEC_UNIT_COUNTER_PIO = 210;

        public const uint RENLETEC_OW_DIGI_PIO = 602;
        public const uint RENLETEC_VSPIKE_PIO = 603;
        public const uint RENLETEC_VHAMSTER_PIO = 606;
        public const uint RENLETEC_RSSTL_PIO = 607;
        public const uint RENLETEC_PEDCAD_PIO = 611;
        public const uint RENLETEC_3DPRINT_PIO = 612;

        public const uint RENLETEC_KOBRA_PIO = 613;
        public const uint RENLETEC_IQUBE_PIO = 614;
    }
}
