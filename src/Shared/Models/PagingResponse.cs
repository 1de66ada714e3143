/*
 * One page of rows together with the count of all matching rows.
 */
namespace Shared.Models
{
    public class PagingResponse<T>
    {
        public List<T> DataList { get; set; } = new();
        public int TotalCount { get; set; }
    }
}
