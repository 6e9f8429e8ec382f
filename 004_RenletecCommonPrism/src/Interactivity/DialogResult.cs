namespace Renletec.Common.Prism.Interactivity
{
    // Defines the standard code values returned by the interactivity service's ShowDialog().

    public static class DialogResult            // *** Using Static Class because ShowDialog() returns an int value instead of DialogResult.
    {
        /// <summary>
        /// Zero is Cancel, so an unset or default int result reads as a cancelled dialog.
        /// </summary>
        public const int Cancel = 0;
        public const int OK = 1;
        public const int Yes = 2;
        public const int No = 3;
        public const int Continue = 4;
        public const int Apply = 5;
        public const int Save = 6;
    }
}
