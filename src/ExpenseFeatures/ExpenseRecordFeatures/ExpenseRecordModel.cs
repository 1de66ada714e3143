// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    public class ExpenseRecordRequestModel
    {
    }

    public class ExpenseRecordResponseModel
    {
    }

    public class ExpenseRecordListRequestModel
    {
    }
}
