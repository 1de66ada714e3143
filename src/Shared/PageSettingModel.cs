namespace Shared
{
    public class PageSettingModel
    {
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 10;
        public string? SortColumn { get; set; }
        /// <summary>
        /// "desc" sorts descending; any other value sorts ascending.
        /// </summary>
        public string? SortDirection { get; set; }
        public string? SearchText { get; set; }
    }
}
