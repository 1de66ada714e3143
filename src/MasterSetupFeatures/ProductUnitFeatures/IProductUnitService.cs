/*
 * Contract for product unit operations, registered as scoped with ProductUnitService and called by
 * ProductUnitController, one action per method. Besides create, read, update, delete and paging,
 * it offers two dropdown lists of the smaller UnitLookupResponseModel, one of them taking a type
 * string.
 */
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures
{
    public interface IProductUnitService
    {
        Task<Result<List<ProductUnitResponseModel>>> GetAllUnitsAsync();
        Task<Result<PagingResponse<ProductUnitResponseModel>>> GetPagination(ProductUnitListRequestModel request);
        Task<Result<ProductUnitResponseModel>> GetUnitByIdAsync(int id);
        Task<Result<ProductUnitResponseModel>> CreateUnitAsync(ProductUnitRequestModel request);
        Task<Result<ProductUnitResponseModel>> UpdateUnitAsync(ProductUnitRequestModel request);
        Task<Result<ProductUnitResponseModel>> DeleteUnitAsync(int id);
        Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListAsync();
        Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListByTypeAsync(string type);
    }
}
