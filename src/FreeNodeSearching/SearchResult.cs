namespace FreeNodeSearching
{
    /// <summary>
    /// Результат поиска свободной точки.
    /// </summary>
    public enum SearchResult
    {
        /// <summary>
        /// Default is zero, so an unset result is neither success nor failure.
        /// </summary>
        Default,
        NotFound,
        Success,
        GridError
    }
}
