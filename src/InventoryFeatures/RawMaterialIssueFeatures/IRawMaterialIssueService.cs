/*
 * Contract for raw material issues: list, paged list, lookup, create and update return issue
 * models, while delete returns only a bool in Result.
 */
using Shared;
using Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.RawMaterialIssueFeatures
{
    public interface IRawMaterialIssueService
    {
        Task<Result<List<RawMaterialIssueResponseModel>>> GetListAsync(string? searchTerm);
        Task<Result<PagingResponse<RawMaterialIssueResponseModel>>> GetPagination(RawMaterialIssueListRequestModel request);
        Task<Result<RawMaterialIssueResponseModel>> GetByIdAsync(int id);
        Task<Result<RawMaterialIssueResponseModel>> CreateAsync(RawMaterialIssueRequestModel request);
        Task<Result<RawMaterialIssueResponseModel>> UpdateAsync(RawMaterialIssueRequestModel request);
        Task<Result<bool>> DeleteAsync(int id);
        /// <summary>
        /// Returns a single decimal stock figure for one raw material Id.
        /// </summary>
        Task<Result<decimal>> GetCurrentStockAsync(int rawMaterialId);
    }
}
