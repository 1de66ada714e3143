/*
 * Contract for reading and writing pricing terms, implemented by PricingTermService and registered
 * as scoped in Program.cs. Each method wraps its answer in Result. Create, update and delete
 * declare a response model, but the implementation passes them only a message string.
 */
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures
{
    public interface IPricingTermService
    {
        Task<Result<List<PricingTermResponseModel>>> GetAllPricingTermsAsync();
        Task<Result<PagingResponse<PricingTermResponseModel>>> GetPagination(PricingTermListRequestModel request);
        Task<Result<PricingTermResponseModel>> GetPricingTermByIdAsync(int id);
        Task<Result<PricingTermResponseModel>> CreatePricingTermAsync(PricingTermRequestModel request);
        Task<Result<PricingTermResponseModel>> UpdatePricingTermAsync(PricingTermRequestModel request);
        Task<Result<PricingTermResponseModel>> DeletePricingTermAsync(int id);
    }
}
