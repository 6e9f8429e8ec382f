// Stand-in for WPFLocalizeExtension (no registry serves it), written from the tree's one caller (002's
// RootViewModel.EnsureUILanguage): the dictionary's culture, which the installer sets together with the
// UI thread's culture. The tree's views take their texts from the resource classes, which follow the UI
// thread's culture, so nothing else reads it.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public sealed class LocalizeDictionary
    {
        private LocalizeDictionary()
        {
        }

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        /// <summary>The culture the localized texts are shown in.</summary>
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
