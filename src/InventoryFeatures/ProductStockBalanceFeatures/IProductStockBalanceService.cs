/*
 * Contract for product stock balances: the full list, a paged list, and recording a manual damage
 * entry, which returns its own response model.
 */
using Shared;
using Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures
{
    public interface IProductStockBalanceService
    {
        Task<Result<List<ProductStockBalanceResponseModel>>> GetAllProductStockBalancesAsync();
        Task<Result<PagingResponse<ProductStockBalanceResponseModel>>> GetPagination(ProductStockBalanceListRequestModel request);
        Task<Result<ProductManualDamageResponseModel>> RecordManualDamageAsync(ProductManualDamageRequestModel request);
    }
}
