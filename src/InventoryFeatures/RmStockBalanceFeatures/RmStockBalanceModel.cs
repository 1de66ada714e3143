// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures
{
    public class RmStockBalanceResponseModel
    {
    }

    public class RmStockBalanceListRequestModel
    {
    }

    public class RmManualDamageRequestModel
    {
    }

    public class RmManualDamageResponseModel
    {
    }

    public class RmStockLedgerRequestModel
    {
    }

    public class RmStockLedgerResponseModel
    {
    }
}
