/*
 * Contract for finished goods production: list, paged list, lookup by int Id, create and update,
 * plus two lookups. One returns consumption rows for one production; the other returns issue
 * models from the raw material issue feature. No delete member is declared.
 */
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Shared;
using Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public interface IFinishedGoodsProductionService
    {
        Task<Result<List<FinishedGoodsProductionResponseModel>>> GetListAsync(string? searchTerm);
        Task<Result<PagingResponse<FinishedGoodsProductionResponseModel>>> GetPagination(FinishedGoodsProductionListRequestModel request);
        Task<Result<FinishedGoodsProductionResponseModel>> GetByIdAsync(int id);
        Task<Result<List<ProductionRmConsumptionResponseModel>>> GetConsumptionsAsync(int productionId);
        /// <summary>
        /// productId is nullable, so callers may call this without naming a product.
        /// </summary>
        Task<Result<List<RawMaterialIssueResponseModel>>> GetAvailableRawMaterialIssuesAsync(int? productId);
        Task<Result<FinishedGoodsProductionResponseModel>> CreateProductionAsync(FinishedGoodsProductionRequestModel request);
        Task<Result<FinishedGoodsProductionResponseModel>> UpdateProductionAsync(FinishedGoodsProductionRequestModel request);
    }
}
