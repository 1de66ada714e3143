/*
 * Entity row for one accounts receivable record, keyed by a long Id where most other entities use
 * int. TotalAmount, PaidAmount and RemainingAmount are stored as three separate columns, and the
 * required strings use null! because EF Core fills them when it loads a row.
 */
namespace Database.AppDbContextModels;

public partial class AccountsReceivable
{
    public long Id { get; set; }
    public string ArCode { get; set; } = null!;
    public string CustomerName { get; set; } = null!;
    public string InvoiceNo { get; set; } = null!;
    public DateTime InvoiceDate { get; set; }
    public DateTime DueDate { get; set; }
    public decimal TotalAmount { get; set; }
    public decimal PaidAmount { get; set; }
    public decimal RemainingAmount { get; set; }
    public string Status { get; set; } = null!;
    public string PaymentMethod { get; set; } = null!;
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
