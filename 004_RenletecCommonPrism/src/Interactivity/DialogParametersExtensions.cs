using global::Prism.Services.Dialogs;

namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// The values the interactivity service and the dialogs hand each other through dialog
    /// parameters: the title, the view model, and the result code.
    /// </summary>
    public static class DialogParametersExtensions
    {
        private const string kTitle = "Title";
        private const string kViewModel = "ViewModel";
        private const string kDialogResult = "DialogResult";

        public static void SetTitle(this IDialogParameters parameters, string title)
        {
            parameters.Add(kTitle, title);
        }

        public static string GetTitle(this IDialogParameters parameters)
        {
            return parameters.GetValue<string>(kTitle);
        }

        public static void SetViewModel(this IDialogParameters parameters, object viewModel)
        {
            parameters.Add(kViewModel, viewModel);
        }

        public static object GetViewModel(this IDialogParameters parameters)
        {
            return parameters.GetValue<object>(kViewModel);
        }

        public static void SetDialogResult(this IDialogParameters parameters, object result)
        {
            parameters.Add(kDialogResult, result);
        }

        /// <summary>
        /// The result the dialog ended with, or <paramref name="defaultResult"/> when it set none.
        /// </summary>
        public static T GetDialogResult<T>(this IDialogParameters parameters, T defaultResult)
        {
            return parameters.GetValue(kDialogResult, defaultResult);
        }

        /// <summary>
        /// The value under the key, or <paramref name="defaultValue"/> when there is none; a value
        /// given as null stays null.
        /// </summary>
        public static T GetValue<T>(this IDialogParameters parameters, string key, T defaultValue)
        {
            return parameters.TryGetValue(key, out T value) ? value : defaultValue;
        }
    }
}
