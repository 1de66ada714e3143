/*
 * Contract for an RmStock ledger: post or remove one movement keyed by movement type, source table
 * and source Id, recalculate one raw material or rebuild all, and read ledger rows.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures
{
    public interface IRmStockLedgerService
    {
        /// <summary>
        /// Returns a decimal wrapped in Result; createdBy and remark are optional and default to
        /// null.
        /// </summary>
        Task<Result<decimal>> PostMovementAsync(
            int rawMaterialId,
            string movementType,
            string sourceTable,
            int sourceId,
            decimal qtyChange,
            DateOnly movementDate,
            int? createdBy = null,
            string? remark = null);

        /// <summary>
        /// A movement is removed by the same three keys used to post it.
        /// </summary>
        Task RemoveMovementAsync(string movementType, string sourceTable, int sourceId);

        Task RecalculateAsync(int rawMaterialId);

        Task<Result<int>> RebuildAllAsync();

        Task<Result<List<RmStockLedgerResponseModel>>> GetLedgerAsync(RmStockLedgerRequestModel request);
    }
}
