namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// The two outcomes of a yes-or-no dialog, in the codes of <see cref="DialogResult"/>.
    /// </summary>
    public static class ResultFlags
    {
        public const int kNone = DialogResult.Cancel;
        public const int kYes = DialogResult.OK;
    }
}
