// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures
{
    public class ExpenseTypeRequestModel
    {
    }

    public class ExpenseTypeResponseModel
    {
    }

    public class ExpenseTypeListRequestModel
    {
    }
}
