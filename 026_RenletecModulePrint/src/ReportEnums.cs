namespace Renletec.Module.Print
{
    /// <summary>
    /// Where the entities of a report come from: the selected client, order or production, the
    /// client's orders, the order's productions, or the search results.
    /// </summary>
    public enum ReportSource
    {
        ContextSelectedItem,
        ContextOrders,
        ContextProductions,
        SearchResults,
    }

    /// <summary>
    /// The entity level a report template lists; ordered, a source shows the reports up to its own
    /// level.
    /// </summary>
    public enum ReportType
    {
        Unknown,
        Client,
        Order,
        Production,
    }

    public enum ReportZoom
    {
        WholePage,
        PageWidth,
        ZoomIn,
        ZoomOut,
    }

    public enum ReportNavigation
    {
        First,
        Prev,
        Next,
        Last,
    }

    /// <summary>
    /// The picture an image subreport asks for: the stored one, the model rendering or the
    /// rendering of the raw (scanned) model.
    /// </summary>
    public enum PrintImageType
    {
        Default,
        Model,
        RAWModel,
    }
}
