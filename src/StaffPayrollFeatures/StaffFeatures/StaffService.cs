/*
 * Keeps staff records, their single emergency contact, their job-history rows and position-change
 * audit entries consistent through EF Core. Create, update and delete each normalize or check
 * input, stage changes on the shared context, and save them together, so the helpers below only
 * add or modify tracked rows and rely on the caller's save. Create runs inside an explicit
 * transaction because it saves twice, while update and delete save once at the end. Each timestamp
 * comes from the base service except audit entries, which use UTC.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using System.Text.RegularExpressions;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    public partial class StaffService : IStaffService
    {
        /// <summary>
        /// Shared context. Helpers stage changes on it, and only the public methods call
        /// SaveChangesAsync.
        /// </summary>
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        /// <summary>
        /// Supplies new staff codes in CreateAsync. Update never regenerates a code.
        /// </summary>
        private readonly ISerialTrackerService _serialTrackerService;

        public StaffService(
            AppDbContext context,
            IBaseService baseService,
            ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }

        public async Task<Result<List<StaffResponseModel>>> GetAllAsync()
        {
            var response = await GetQuery(false).ToListAsync();
            return Result<List<StaffResponseModel>>.Success(response);
        }

        /// <summary>
        /// Nothing here awaits, so the paged result is wrapped in a completed task. Searching
        /// happens before sorting, and both use the same PageSetting.
        /// </summary>
        public Task<Result<PagingResponse<StaffResponseModel>>> GetPagination(StaffListRequestModel request)
        {
            var query = GetQuery(request.IncludeDeleted);
            var searchedQuery = query.Search(request.PageSetting, GetSearchableColumns());
            var sortedQuery = searchedQuery.Sort(request.PageSetting);
            return Task.FromResult(sortedQuery.ToPageResponse(request.PageSetting));
        }

        public async Task<Result<StaffResponseModel>> GetByIdAsync(int id)
        {
            // Looks up the staff member through GetQuery(false), the same query GetAllAsync uses,
            // not by reading the Staff table directly.
            var response = await GetQuery(false).FirstOrDefaultAsync(x => x.Id == id);
            if (response == null)
            {
                return Result<StaffResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
            }

            return Result<StaffResponseModel>.Success(response);
        }

        public async Task<Result<StaffResponseModel>> CreateAsync(StaffRequestModel request)
        {
            // On an early return the using disposes this transaction without committing it. EF
            // Core then rolls it back, so nothing saved so far persists.
            using var transaction = await _context.Database.BeginTransactionAsync();

            try
            {
                // Normalization must run before validation, because the NRC and phone patterns
                // expect trimmed, upper-cased and digit-only values.
                NormalizeRequest(request);

                var validation = ValidateRequest(request);
                if (validation != null)
                {
                    return validation;
                }

                // The service receives the prefix "ST" and a callback that reports whether a
                // candidate code is already used by a staff row. A null or empty result is treated
                // as failure.
                var uniqueCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                    "ST",
                    async code => await _context.Staff.AnyAsync(x => x.StaffCode == code));

                if (string.IsNullOrEmpty(uniqueCode))
                {
                    return Result<StaffResponseModel>.BadRequestError("Invalid serial tracker code.");
                }

                // A staff code supplied by the client is always overwritten by the generated one.
                request.StaffCode = uniqueCode;
                var entity = request.Adapt<Staff>();
                entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                entity.DelFg = false;

                await _context.Staff.AddAsync(entity);
                // This first save assigns entity.Id, which the emergency contact and the
                // job-history row below need as their foreign key.
                await _context.SaveChangesAsync();

                await UpsertEmergencyContactAsync(entity.Id, request);

                // If no join date was sent (the default DateOnly value), the first history row
                // starts on the current date from the base service.
                var effectiveStartDate = request.JoinDate != default
                    ? request.JoinDate
                    : DateOnly.FromDateTime(_baseService.CurrentMyanmarDateTime);

                var jobHistory = new StaffJobHistory
                {
                    StaffId = entity.Id,
                    Position = entity.Position,
                    BaseSalary = request.BaseSalary,
                    EffectiveStartDate = effectiveStartDate,
                    EffectiveEndDate = null,
                    Remark = request.Remark,
                    DelFg = false,
                    CreatedDate = _baseService.CurrentMyanmarDateTime,
                    CreatedBy = request.CreatedBy
                };

                await _context.StaffJobHistories.AddAsync(jobHistory);
                // The second save persists the contact staged by UpsertEmergencyContactAsync
                // together with the history row. Committing afterwards makes both saves permanent
                // at once.
                await _context.SaveChangesAsync();

                await transaction.CommitAsync();
                return Result<StaffResponseModel>.Success("{0} is created successfully.".Format("Staff"));
            }
            catch (Exception)
            {
                // Rolls back both saves on any exception, then rethrows so the caller still sees
                // the error.
                await transaction.RollbackAsync();
                throw;
            }
        }

        public async Task<Result<StaffResponseModel>> UpdateAsync(StaffRequestModel request)
        {
            NormalizeRequest(request);

            var validation = ValidateRequest(request);
            if (validation != null)
            {
                return validation;
            }

            // Only staff without DelFg can be updated. A soft-deleted id gets the same not-found
            // result as an unknown one.
            var entity = await _context.Staff.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
            if (entity == null)
            {
                return Result<StaffResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
            }

            // Captured before Adapt so the audit entry can compare the old position with the new
            // one.
            var oldPosition = entity.Position;
            // Adapt copies every mapped field from the request, including the normalized (possibly
            // empty) StaffCode. The stored code is therefore captured first and put back
            // afterwards.
            var immutableStaffCode = entity.StaffCode;

            request.Adapt(entity);
            entity.StaffCode = immutableStaffCode;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            _context.Staff.Update(entity);

            await UpsertEmergencyContactAsync(entity.Id, request);

            // Example: if today is the 10th, an open row that started on the 1st gets an end date
            // of the 9th. A row created by an earlier update on the 10th is soft deleted.
            var today = DateOnly.FromDateTime(_baseService.CurrentMyanmarDateTime);
            var yesterday = today.AddDays(-1);

            // A new history row is written on every update, even when position and salary are
            // unchanged. Rows still open today or later are closed at yesterday, so the new row
            // starting today never overlaps them; a row that starts today or later is replaced by
            // the new row and soft deleted, as it cannot end before its own start.
            var activeJobs = await _context.StaffJobHistories
                .Where(x => x.StaffId == entity.Id && !x.DelFg && (x.EffectiveEndDate == null || x.EffectiveEndDate >= today))
                .ToListAsync();

            foreach (var job in activeJobs)
            {
                if (job.EffectiveStartDate >= today)
                {
                    job.DelFg = true;
                }
                else
                {
                    job.EffectiveEndDate = yesterday;
                }
                job.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                // The modifier is only copied onto closed rows when one was supplied, so any value
                // already stored is not replaced with null.
                if (request.ModifiedBy.HasValue)
                {
                    job.ModifiedBy = request.ModifiedBy;
                }

                _context.StaffJobHistories.Update(job);
            }

            var newJobHistory = new StaffJobHistory
            {
                StaffId = entity.Id,
                Position = entity.Position,
                BaseSalary = request.BaseSalary,
                EffectiveStartDate = today,
                EffectiveEndDate = null,
                Remark = request.Remark,
                DelFg = false,
                CreatedDate = _baseService.CurrentMyanmarDateTime,
                CreatedBy = request.ModifiedBy ?? 0
            };

            await _context.StaffJobHistories.AddAsync(newJobHistory);

            AddAuditLogIfChanged(entity.Id, "Position Change", oldPosition, entity.Position, request.ModifiedBy);

            // This single save writes the staff change, the contact, the closed and new history
            // rows, and any audit entry. No explicit transaction is opened here.
            await _context.SaveChangesAsync();
            return Result<StaffResponseModel>.Success("{0} is updated successfully.".Format("Staff"));
        }

        public async Task<Result<StaffResponseModel>> DeleteAsync(int id)
        {
            var entity = await _context.Staff.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
            if (entity == null)
            {
                return Result<StaffResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
            }

            // Deletion is refused while any live, unsettled advance still has a positive remaining
            // amount.
            var hasOutstandingAdvance = await _context.StaffSalaryAdvances.AnyAsync(
                x => x.StaffId == id && !x.DelFg && !x.IsSettled && x.RemainingAmount > 0);
            if (hasOutstandingAdvance)
            {
                return Result<StaffResponseModel>.ValidationError("ကျန်ငွေရှိသော ကြိုတင်ထုတ်ငွေ ရှိနေသောကြောင့် ဝန်ထမ်းကို ဖျက်၍မရပါ။");
            }

            // Soft delete: the row stays, so history rows and advances that reference it are left
            // as they are.
            entity.DelFg = true;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            _context.Staff.Update(entity);

            // Every live emergency contact is soft deleted, not just the first one that the upsert
            // maintains.
            var contacts = await _context.EmergencyContacts.Where(x => x.StaffId == id && !x.DelFg).ToListAsync();
            foreach (var contact in contacts)
            {
                contact.DelFg = true;
                _context.EmergencyContacts.Update(contact);
            }

            await _context.SaveChangesAsync();
            return Result<StaffResponseModel>.Success("{0} is deleted successfully.".Format("Staff"));
        }

        /// <summary>
        /// Manages one emergency contact per staff member: the live row with the lowest Id. It only
        /// stages changes, and the caller's SaveChangesAsync writes them.
        /// </summary>
        private async Task UpsertEmergencyContactAsync(int staffId, StaffRequestModel request)
        {
            // Counts as having a contact if any one of the four fields is non-blank. Example: only
            // a relationship given still creates or keeps a contact.
            var hasContact = !string.IsNullOrWhiteSpace(request.EmergencyContactName)
                             || !string.IsNullOrWhiteSpace(request.EmergencyContactPhone)
                             || !string.IsNullOrWhiteSpace(request.EmergencyContactRelationship)
                             || !string.IsNullOrWhiteSpace(request.EmergencyContactAddress);

            var contact = await _context.EmergencyContacts
                .Where(x => x.StaffId == staffId && !x.DelFg)
                .OrderBy(x => x.Id)
                .FirstOrDefaultAsync();

            if (!hasContact)
            {
                // When all four fields are blank, the existing contact is soft deleted instead of
                // being blanked out.
                if (contact != null)
                {
                    contact.DelFg = true;
                    _context.EmergencyContacts.Update(contact);
                }

                return;
            }

            if (contact == null)
            {
                contact = new EmergencyContact
                {
                    StaffId = staffId,
                    CreatedAt = _baseService.CurrentMyanmarDateTime,
                    DelFg = false
                };

                // The new contact is tracked before its fields are set. Because the context tracks
                // the object, the assignments below are still saved.
                await _context.EmergencyContacts.AddAsync(contact);
            }

            contact.ContactName = request.EmergencyContactName ?? string.Empty;
            // The phone is already normalized by NormalizeRequest. Normalizing again leaves a 09
            // number unchanged.
            contact.Phone = NormalizePhone(request.EmergencyContactPhone ?? string.Empty);
            contact.Relationship = request.EmergencyContactRelationship;
            contact.Address = request.EmergencyContactAddress;
        }

        /// <summary>
        /// Each string is trimmed and null becomes empty. This lets ValidateRequest and the regexes
        /// run without null checks. StaffCode and NRC are upper-cased, so lower-case NRC letters
        /// still match the pattern.
        /// </summary>
        private static void NormalizeRequest(StaffRequestModel request)
        {
            request.StaffCode = request.StaffCode?.Trim().ToUpperInvariant() ?? string.Empty;
            request.Name = request.Name?.Trim() ?? string.Empty;
            request.Gender = request.Gender?.Trim() ?? string.Empty;
            request.Nrc = request.Nrc?.Trim().ToUpperInvariant() ?? string.Empty;
            request.Position = request.Position?.Trim() ?? string.Empty;
            request.Address = request.Address?.Trim() ?? string.Empty;
            request.Phone = NormalizePhone(request.Phone);

            request.EmergencyContactName = request.EmergencyContactName?.Trim() ?? string.Empty;
            request.EmergencyContactPhone = NormalizePhone(request.EmergencyContactPhone);
            request.EmergencyContactRelationship = request.EmergencyContactRelationship?.Trim() ?? string.Empty;
            request.EmergencyContactAddress = request.EmergencyContactAddress?.Trim() ?? string.Empty;
        }

        private Result<StaffResponseModel>? ValidateRequest(StaffRequestModel request)
        {
            // Requires one or two digits, a slash, upper-case letters, N, P or E in parentheses,
            // then exactly six digits. An empty NRC fails.
            if (!Regex.IsMatch(request.Nrc, @"^\d{1,2}/[A-Z]+\((N|P|E)\)\d{6}$"))
            {
                return Result<StaffResponseModel>.ValidationError("မှတ်ပုံတင် ပုံစံ မမှန်ပါ။ ဥပမာ - 12/YAGANA(N)123456");
            }

            // The emergency phone is validated only when one is given, since a staff member may
            // have no emergency contact.
            if (!IsValidMyanmarPhone(request.Phone) ||
                (!string.IsNullOrEmpty(request.EmergencyContactPhone) && !IsValidMyanmarPhone(request.EmergencyContactPhone)))
            {
                return Result<StaffResponseModel>.ValidationError("ဖုန်းနံပါတ် ပုံစံ မမှန်ပါ။ 09 ဖြင့် စတင်သော နံပါတ် ထည့်ပါ။");
            }

            return null;
        }

        private static string NormalizePhone(string phone)
        {
            // Strips every non-digit. Example: "+95 9-123 456 789" becomes "959123456789". The 959
            // branch then drops "95" and prefixes "0", giving "09123456789".
            var digits = Regex.Replace(phone ?? string.Empty, @"\D", string.Empty);

            // The 959 check must come before the single-9 check. Otherwise "959…" would just get a
            // leading 0 and keep the 95.
            if (digits.StartsWith("959"))
            {
                digits = "0" + digits.Substring(2);
            }
            else if (digits.StartsWith('9'))
            {
                // Example: "945001234" becomes "0945001234". Numbers starting with any other digit
                // are returned as digits only.
                digits = "0" + digits;
            }

            return digits;
        }

        private static bool IsValidMyanmarPhone(string phone)
        {
            // Accepts "09" followed by 7 to 9 digits, that is 9 to 11 digits in total. An empty
            // string fails.
            return Regex.IsMatch(phone, @"^09\d{7,9}$");
        }

        private void AddAuditLogIfChanged(int staffId, string fieldChanged, string oldValue, string newValue, int? changedBy)
        {
            // Uses an ordinal comparison, so a change in letter case alone still counts as a
            // change and is logged.
            if (string.Equals(oldValue, newValue, StringComparison.Ordinal))
            {
                return;
            }

            // Only added to the context. The entry is written by the caller's SaveChangesAsync
            // together with the update.
            _context.StaffAuditLogs.Add(new StaffAuditLog
            {
                StaffId = staffId,
                FieldChanged = fieldChanged,
                OldValue = oldValue,
                NewValue = newValue,
                ChangedAt = DateTime.UtcNow,
                ChangedBy = changedBy
            });
        }

        /// <summary>
        /// Column names passed with the PageSetting to the Search extension in GetPagination.
        /// </summary>
        private static List<string> GetSearchableColumns()
        {
            return new List<string>
            {
                "StaffCode",
                "Name",
                "Gender",
                "Nrc",
                "Position",
                "Phone",
                "Address",
                "EmergencyContactName",
                "EmergencyContactPhone"
            };
        }
    }
}
