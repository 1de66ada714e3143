/*
 * Contract for RmStock balances: full and paged lists and manual damage recording, plus the stock
 * level labels.
 */
using Shared;
using Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures
{
    public interface IRmStockBalanceService
    {
        Task<Result<List<RmStockBalanceResponseModel>>> GetAllRmStockBalancesAsync();
        Task<Result<PagingResponse<RmStockBalanceResponseModel>>> GetPagination(RmStockBalanceListRequestModel request);
        Task<Result<RmManualDamageResponseModel>> RecordManualDamageAsync(RmManualDamageRequestModel request);
    }

    /// <summary>
    /// Stock level text held as constants, so code compares against these three values instead of
    /// repeating the strings.
    /// </summary>
    public static class RmStockStatus
    {
        public const string OutOfStock = "ပြတ်လပ်";
        public const string Low = "နည်းပါး";
        public const string Plenty = "များပြား";
    }
}
