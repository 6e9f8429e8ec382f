using System.Collections;

namespace Renletec.Infrastructure
{
    #region Search result

    /// <summary>
    /// Represents a provider for search result.
    /// </summary>
    public interface ISearchResultProvider
    {
        /// <summary>
        /// Gets the current search result.
        /// </summary>
        IEnumerable CurrentResults { get; }

        /// <summary>
        /// Gets the number of search matches.
        /// </summary>
        int ResultCount { get; }

        /// <summary>
        /// Gets the origin of the search result (usually a fully qualified type name).
        /// </summary>
        string ResultSource { get; }
    }

    #endregion

    #region Contract

    /// <summary>
    /// Provides standardized view and contract identifiers.
    /// </summary>
    public static class SharedContracts
    {
        /// <summary>
        /// Defines the user control name of the client editor.
        /// </summary>
        public const string ClientEditor = "ClientEditor";

        /// <summary>
        /// Defines the user control name of the order editor.
        /// </summary>
        public const string OrderEditor = "OrderEditor";

        /// <summary>
        /// Defines the user control name of the production editor.
        /// </summary>
        public const string ProductionEditor = "ProductionEditor";

        /// <summary>
        /// Defines the user control name of the model editor.
        /// </summary>
        public const string ModelEditor = "ModelEditor";

        /// <summary>
        /// Defines the user control name of the model viewer.
        /// </summary>
        public const string ModelViewer = "ModelViewer";

        /// <summary>
        /// Defines the user control name of the search manager.
        /// </summary>
        public const string SearchManager = "SearchManager";

        /// <summary>
        /// Gets the target URI for DX format provider for native files.
        /// </summary>
        public const string NativeDXFormatUri = "renletec://formats/native";
    }

    #endregion
}
