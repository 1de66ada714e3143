using Shared.Models;

namespace Shared.Base
{
    /// <summary>
    /// Read side of a list feature: every row, one requested page, or one row by id.
    /// </summary>
    public interface IBaseReadService<TResponse, TListRequest>
    {
        Task<Result<List<TResponse>>> GetAllAsync();

        Task<Result<PagingResponse<TResponse>>> GetPagination(TListRequest request);

        Task<Result<TResponse>> GetByIdAsync(int id);
    }
}
