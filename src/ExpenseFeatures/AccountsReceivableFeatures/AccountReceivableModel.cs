/*
 * Data shapes for accounts receivable: one request model shared by create and update, a response
 * model projected from stored rows, and a paging request for the list. The service recomputes
 * RemainingAmount and Status and ignores ArCode, so of the amount fields only TotalAmount and
 * PaidAmount from the caller are kept.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures
{
    public class AccountsReceivableRequestModel
    {
        /// <summary>
        /// Used by update to find the row; create does not read it.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Not read by the service: create generates the code and update leaves the stored one
        /// unchanged.
        /// </summary>
        public string ArCode { get; set; } = string.Empty;

        [Required(ErrorMessage = "Customer name is required.")]
        [StringLength(200)]
        public string CustomerName { get; set; } = string.Empty;

        [Required(ErrorMessage = "Invoice no is required.")]
        [StringLength(100)]
        public string InvoiceNo { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to the date on which the model is built, with no time part.
        /// </summary>
        public DateTime InvoiceDate { get; set; } = DateTime.Today;

        public DateTime DueDate { get; set; } = DateTime.Today;

        public decimal TotalAmount { get; set; }

        public decimal PaidAmount { get; set; }

        /// <summary>
        /// Overwritten by the service from TotalAmount and PaidAmount, as is Status.
        /// </summary>
        public decimal RemainingAmount { get; set; }

        /// <summary>
        /// This default is the same text as the service's UnpaidStatus constant.
        /// </summary>
        public string Status { get; set; } = "မပေးရသေး";

        /// <summary>
        /// A blank value is stored as Cash by the service.
        /// </summary>
        [StringLength(30)]
        public string PaymentMethod { get; set; } = "Cash";

        public string? Remark { get; set; }

        public int? CreatedBy { get; set; }

        public int? ModifiedBy { get; set; }
    }

    public class AccountsReceivableResponseModel
    {
        public long Id { get; set; }

        public string ArCode { get; set; } = string.Empty;

        public string CustomerName { get; set; } = string.Empty;

        public string InvoiceNo { get; set; } = string.Empty;

        public DateTime InvoiceDate { get; set; }

        public DateTime DueDate { get; set; }

        public decimal TotalAmount { get; set; }

        public decimal PaidAmount { get; set; }

        public decimal RemainingAmount { get; set; }

        public string Status { get; set; } = string.Empty;

        public string PaymentMethod { get; set; } = string.Empty;

        public string? Remark { get; set; }

        public bool DelFg { get; set; }

        public DateTime CreatedDate { get; set; }

        public int? CreatedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }

        public int? ModifiedBy { get; set; }
    }

    public class AccountsReceivableListRequestModel
    {
        /// <summary>
        /// Read by the shared Search, Sort and ToPageResponse extensions; an empty SortColumn makes
        /// the service order by newest invoice first.
        /// </summary>
        public PageSettingModel PageSetting { get; set; } = new();
        public string? SearchKeyword { get; set; }
        /// <summary>
        /// When true, the paged query also returns rows with DelFg set.
        /// </summary>
        public bool IncludeDeleted { get; set; }
    }
}
