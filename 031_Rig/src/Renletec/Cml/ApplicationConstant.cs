/*
 * Declares unsigned integer constants: a firm code, product item numbers grouped by their hundreds
 * digit, and one product feature value.
 */
using Renletec.Cml;

namespace Renletec.Cml
{
    /// <summary>The license constants.</summary>
    internal static class LicenseConstants
    {
        public const uint RENLETEC_FIRM_CODE = 101852;
        /// <summary>
        /// The values here run 101 to 103. The next group begins at 201.
        /// </summary>
        public const uint RENLETEC_MAIN_PIO = 101;
        public const uint RALMELOR_PIO = 102;
        public const uint RENLETEC_PRINT_SERVER_PIO = 103;

        public const uint RENLETEC_MCS_PIO = 201;
        public const uint RENLETEC_MODELER_PIO = 202;
        public const uint RENLETEC_LEGACY_IMPORT_PIO = 203;

        /// <summary>
        /// Number 204 has no constant in this class.
        /// </summary>
        public const uint RENLETEC_OW_IMPORT_PIO = 205;

        public const uint RENLETEC_UNIT_COUNTER_PIO = 210;

        /// <summary>
        /// The values from 602 to 614 skip some numbers: 604, 605, 608, 609 and 610.
        /// </summary>
        public const uint RENLETEC_OW_DIGI_PIO = 602;
        public const uint RENLETEC_VSPIKE_PIO = 603;
        public const uint RENLETEC_VHAMSTER_PIO = 606;
        public const uint RENLETEC_RSSTL_PIO = 607;

        public const uint RENLETEC_PEDCAD_PIO = 611;
        public const uint RENLETEC_3DPRINT_PIO = 612;
        public const uint RENLETEC_KOBRA_PIO = 613;
        public const uint RENLETEC_IQUBE_PIO = 614;
    }

    /// <summary>The product features.</summary>
    internal static class ProductFeatures
    {
        /// <summary>
        /// Only the lowest bit is set, so this value works as a bit flag.
        /// </summary>
        public const uint RENLETEC_FM_MODELER_SE = 0x00000001u;
    }
}
