/*
 * Create, read, update and soft-delete logic for accounts receivable rows stored through the EF
 * Core context. Create and update first pass ValidateAmounts, then set RemainingAmount and Status
 * from TotalAmount and PaidAmount, so on every write here those two fields match the amounts.
 * Create also draws a new ArCode from the serial tracker. Reads go through GetQuery, which
 * projects rows to the response model and drops flagged rows unless told to include them. Delete
 * sets DelFg and a modified date and leaves the row in place.
 */
using Database.AppDbContextModels;
using Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures
{
    public class AccountsReceivableService : IAccountsReceivableService
    {
        /// <summary>
        /// Status values written by CalculateStatus; GetListAsync can match them with a search term
        /// because Status is one of its searched columns.
        /// </summary>
        private const string UnpaidStatus = "မပေးရသေး";
        private const string PartialStatus = "တစိတ်တပိုင်း";
        private const string PaidStatus = "ပေးပြီး";

        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly ISerialTrackerService _serialTrackerService;

        public AccountsReceivableService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }

        /// <summary>
        /// Returns every row without DelFg, newest invoice date first. A trimmed term is matched as
        /// a substring of any of five columns; unlike the paged query, Remark is not searched here.
        /// </summary>
        public async Task<Result<List<AccountsReceivableResponseModel>>> GetListAsync(string? searchTerm = null)
        {
            var query = GetQuery(includeDeleted: false);
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                var term = searchTerm.Trim();
                query = query.Where(x =>
                    x.ArCode.Contains(term) ||
                    x.CustomerName.Contains(term) ||
                    x.InvoiceNo.Contains(term) ||
                    x.Status.Contains(term) ||
                    x.PaymentMethod.Contains(term));
            }

            // Id descending breaks ties, so rows that share a date come out in a fixed order.
            var list = await query.OrderByDescending(x => x.InvoiceDate).ThenByDescending(x => x.Id).ToListAsync();
            return Result<List<AccountsReceivableResponseModel>>.Success(list, "Success");
        }

        public async Task<Result<PagingResponse<AccountsReceivableResponseModel>>> GetPagination(AccountsReceivableListRequestModel request)
        {
            var query = GetQuery(request.IncludeDeleted);

            // Search works on the six column names from GetSearchableColumns, which must stay
            // equal to response model property names.
            query = query.Search(request.PageSetting, GetSearchableColumns());
            query = query.Sort(request.PageSetting);

            // A later OrderByDescending becomes the primary sort, so this sets the order only when
            // no sort column was chosen: invoice date, then Id, both descending.
            if (string.IsNullOrWhiteSpace(request.PageSetting.SortColumn))
            {
                query = query.OrderByDescending(x => x.InvoiceDate).ThenByDescending(x => x.Id);
            }

            return query.ToPageResponse(request.PageSetting);
        }

        /// <summary>
        /// The query includes flagged rows, but the filter then requires DelFg false, so a
        /// soft-deleted row still gives not found.
        /// </summary>
        public async Task<Result<AccountsReceivableResponseModel>> GetByIdAsync(long id)
        {
            var query = GetQuery(includeDeleted: true);
            var model = await query.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
            return model is null
                ? Result<AccountsReceivableResponseModel>.NotFoundError("Accounts Receivable is not found.")
                : Result<AccountsReceivableResponseModel>.Success(model, "Success");
        }

        public async Task<Result<AccountsReceivableResponseModel>> CreateAsync(AccountsReceivableRequestModel request)
        {
            // Amounts are checked before a code is drawn, so a rejected request uses no serial.
            var amountValidationResult = ValidateAmounts(request);
            if (!string.IsNullOrWhiteSpace(amountValidationResult))
            {
                return Result<AccountsReceivableResponseModel>.BadRequestError(amountValidationResult);
            }

            // yyyyMMdd puts the year, month and day from CurrentMyanmarDateTime as eight digits
            // after AR-, so each day's codes share one prefix.
            var prefix = $"AR-{_baseService.CurrentMyanmarDateTime:yyyyMMdd}";
            // The callback lets the tracker test a candidate against all rows, flagged ones
            // included, because it checks ArCode with no DelFg filter.
            var arCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                prefix,
                async code => await _context.AccountsReceivables.AnyAsync(x => x.ArCode == code));

            // If the tracker returns no code, the create stops with a bad request and nothing is
            // saved.
            if (string.IsNullOrWhiteSpace(arCode))
            {
                return Result<AccountsReceivableResponseModel>.BadRequestError("AR code ထုတ်ယူခြင်း မအောင်မြင်ပါ။");
            }

            // Example: total 100 and paid 40 give remaining 60 with PartialStatus; total 100 and
            // paid 150 give remaining 0 with PaidStatus.
            var remainingAmount = CalculateRemainingAmount(request.TotalAmount, request.PaidAmount);
            // Names and invoice number are trimmed, a blank PaymentMethod becomes Cash, and
            // CreatedDate comes from the base service's Myanmar time.
            var entity = new AccountsReceivable
            {
                ArCode = arCode,
                CustomerName = request.CustomerName.Trim(),
                InvoiceNo = request.InvoiceNo.Trim(),
                InvoiceDate = request.InvoiceDate,
                DueDate = request.DueDate,
                TotalAmount = request.TotalAmount,
                PaidAmount = request.PaidAmount,
                RemainingAmount = remainingAmount,
                Status = CalculateStatus(request.TotalAmount, request.PaidAmount),
                PaymentMethod = string.IsNullOrWhiteSpace(request.PaymentMethod) ? "Cash" : request.PaymentMethod.Trim(),
                Remark = request.Remark,
                DelFg = false,
                CreatedDate = _baseService.CurrentMyanmarDateTime,
                CreatedBy = request.CreatedBy,
            };

            await _context.AccountsReceivables.AddAsync(entity);
            await _context.SaveChangesAsync();

            // The success result carries only a message, not the created model or its new ArCode.
            return Result<AccountsReceivableResponseModel>.Success("Accounts Receivable is created successfully.");
        }

        public async Task<Result<AccountsReceivableResponseModel>> UpdateAsync(AccountsReceivableRequestModel request)
        {
            // Validation runs before the lookup, so a bad amount returns bad request even for an
            // Id that does not exist.
            var amountValidationResult = ValidateAmounts(request);
            if (!string.IsNullOrWhiteSpace(amountValidationResult))
            {
                return Result<AccountsReceivableResponseModel>.BadRequestError(amountValidationResult);
            }

            // Flagged rows cannot be updated; they give not found.
            var entity = await _context.AccountsReceivables.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
            if (entity is null)
            {
                return Result<AccountsReceivableResponseModel>.NotFoundError("Accounts Receivable is not found.");
            }

            // ArCode, CreatedDate and CreatedBy stay as stored; the other editable fields are
            // overwritten from the request, and a null Remark clears the stored remark.
            entity.CustomerName = request.CustomerName.Trim();
            entity.InvoiceNo = request.InvoiceNo.Trim();
            entity.InvoiceDate = request.InvoiceDate;
            entity.DueDate = request.DueDate;
            entity.TotalAmount = request.TotalAmount;
            entity.PaidAmount = request.PaidAmount;
            entity.RemainingAmount = CalculateRemainingAmount(request.TotalAmount, request.PaidAmount);
            entity.Status = CalculateStatus(request.TotalAmount, request.PaidAmount);
            entity.PaymentMethod = string.IsNullOrWhiteSpace(request.PaymentMethod) ? "Cash" : request.PaymentMethod.Trim();
            entity.Remark = request.Remark;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            entity.ModifiedBy = request.ModifiedBy;

            // Update marks every property of the tracked entity as modified, so all columns are
            // written, not only the changed ones.
            _context.AccountsReceivables.Update(entity);
            await _context.SaveChangesAsync();

            return Result<AccountsReceivableResponseModel>.Success("Accounts Receivable is updated successfully.");
        }

        public async Task<Result<AccountsReceivableResponseModel>> DeleteAsync(long id)
        {
            // Only rows without DelFg are found, so deleting the same Id a second time gives not
            // found.
            var entity = await _context.AccountsReceivables.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
            if (entity is null)
            {
                return Result<AccountsReceivableResponseModel>.NotFoundError("Accounts Receivable is not found.");
            }

            entity.DelFg = true;
            // Only the modified date is stamped; ModifiedBy is left as it was.
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;

            _context.AccountsReceivables.Update(entity);
            await _context.SaveChangesAsync();

            return Result<AccountsReceivableResponseModel>.Success("Accounts Receivable is deleted successfully.");
        }

        /// <summary>
        /// Clamps at zero so an overpayment never gives a negative balance: 100 - 30 gives 70, and
        /// 100 - 120 gives 0.
        /// </summary>
        private static decimal CalculateRemainingAmount(decimal totalAmount, decimal paidAmount)
        {
            var remaining = totalAmount - paidAmount;
            return remaining < 0 ? 0m : remaining;
        }

        /// <summary>
        /// For total 100: paid 0 or less is unpaid, paid 50 is partial, and paid 100 or 120 is
        /// paid.
        /// </summary>
        private static string CalculateStatus(decimal totalAmount, decimal paidAmount)
        {
            if (paidAmount <= 0)
            {
                return UnpaidStatus;
            }

            if (paidAmount < totalAmount)
            {
                return PartialStatus;
            }

            return PaidStatus;
        }

        /// <summary>
        /// Returns the first failing message, or null when both checks pass. A PaidAmount above
        /// TotalAmount is accepted.
        /// </summary>
        private static string? ValidateAmounts(AccountsReceivableRequestModel request)
        {
            if (request.TotalAmount <= 0)
            {
                return "စုစုပေါင်း ပမာဏသည် 0 ထက်ကြီးရမည်။";
            }

            if (request.PaidAmount < 0)
            {
                return "ပေးပြီး ပမာဏသည် 0 ထက် မနည်းရပါ။";
            }

            return null;
        }

        /// <summary>
        /// nameof ties each entry to a response model property, so a renamed property updates this
        /// list.
        /// </summary>
        private static List<string> GetSearchableColumns()
        {
            return [nameof(AccountsReceivableResponseModel.ArCode), nameof(AccountsReceivableResponseModel.CustomerName),
                nameof(AccountsReceivableResponseModel.InvoiceNo), nameof(AccountsReceivableResponseModel.Status),
                nameof(AccountsReceivableResponseModel.PaymentMethod), nameof(AccountsReceivableResponseModel.Remark)];
        }

        /// <summary>
        /// EF translates the Select into a column list, so callers' later Where, OrderBy and paging
        /// on response properties still run in SQL.
        /// </summary>
        IQueryable<AccountsReceivableResponseModel> GetQuery(bool includeDeleted = false)
        {
            var query = _context.AccountsReceivables.AsQueryable();
            // Filtering happens before the projection, on the entity's DelFg column.
            if (!includeDeleted)
            {
                query = query.Where(x => !x.DelFg);
            }

            return query.Select(x => new AccountsReceivableResponseModel
            {
                Id = x.Id,
                ArCode = x.ArCode,
                CustomerName = x.CustomerName,
                InvoiceNo = x.InvoiceNo,
                InvoiceDate = x.InvoiceDate,
                DueDate = x.DueDate,
                TotalAmount = x.TotalAmount,
                PaidAmount = x.PaidAmount,
                RemainingAmount = x.RemainingAmount,
                Status = x.Status,
                PaymentMethod = x.PaymentMethod,
                Remark = x.Remark,
                DelFg = x.DelFg,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                ModifiedDate = x.ModifiedDate,
                ModifiedBy = x.ModifiedBy
            });
        }
    }
}
