/*
 * Computes, saves and pays out monthly staff salaries from job history, attendance, benefits,
 * deductions and salary advances. The list and detail reads show the month's saved payroll row
 * when one exists and otherwise a live computation built by the same helpers (GetPayrollMonth,
 * CountAttendance, IsInPayrollMonth, ComputeAmounts), so unsaved figures agree between the two
 * screens. A row becomes CALCULATED through CalculateAsync and PAID through PayOutAsync, and once
 * PAID it can no longer be recalculated. PayOutAsync runs in one database transaction that marks
 * the row paid, settles the month's benefit, deduction and advance rows, and commits only if every
 * settled total matches the frozen payroll amounts.
 */
using Database;
using Database.AppDbContextModels;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using System.Globalization;
using System.Linq;

namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures
{
    /// <summary>
    /// Every public method maps the request's Year and Month to a payroll month through
    /// GetPayrollMonth and reads only rows whose DelFg is false. Each catch block rethrows
    /// unchanged, so exceptions reach the caller with their stack intact.
    /// </summary>
    public class SalaryPayoutService : ISalaryPayoutService
    {
        /// <summary>
        /// The one context used by every query and save in this class, including
        /// SettleSalaryAdvancesForPayrollAsync, which is why the advance writes fall inside
        /// PayOutAsync's transaction.
        /// </summary>
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly IAttendanceBonusSettingService _attendanceBonusSettingService;
        private readonly IStaffBenefitDeductionService _staffBenefitDeductionService;

        public SalaryPayoutService(
            AppDbContext context,
            IBaseService baseService,
            IAttendanceBonusSettingService attendanceBonusSettingService,
            IStaffBenefitDeductionService staffBenefitDeductionService)
        {
            _context = context;
            _baseService = baseService;
            _attendanceBonusSettingService = attendanceBonusSettingService;
            _staffBenefitDeductionService = staffBenefitDeductionService;
        }

        /// <summary>
        /// Builds one page of salary rows with a set number of queries rather than one set per
        /// staff member: the page of staff first, then one batched query per data kind restricted
        /// to those staff IDs, grouped into dictionaries keyed by StaffId, and finally a single
        /// in-memory pass over the page.
        /// </summary>
        public async Task<Result<PagingResponse<SalaryPayoutListRowResponseModel>>> GetListPaginatedAsync(
            SalaryPayoutListRequestModel request)
        {
            try
            {
                // A missing PageSetting falls back to a default PageSettingModel, whose PageNo and
                // PageSize then drive the paging below.
                var pageSetting = request.PageSetting ?? new PageSettingModel();

                var query = _context.Staff
                    .Where(x => !x.DelFg)
                    .OrderBy(x => x.StaffCode)
                    .AsQueryable();

                query = query.Search(pageSetting, new List<string> { "StaffCode", "Name", "Position" });
                query = query.Sort(pageSetting);

                // Counted after search but before Skip/Take, so the total is the size of the whole
                // filtered set, not of this page.
                var totalCount = await query.CountAsync();

                // PageNo is 1-based: page 3 with PageSize 20 skips 40 staff and takes the next 20.
                var staffs = await query
                    .Skip((pageSetting.PageNo - 1) * pageSetting.PageSize)
                    .Take(pageSetting.PageSize)
                    .ToListAsync();

                // An empty page returns early with the real totalCount, skipping the month lookup
                // and every per-staff query.
                if (staffs.Count == 0)
                {
                    return Result<PagingResponse<SalaryPayoutListRowResponseModel>>.Success(new PagingResponse<SalaryPayoutListRowResponseModel>
                    {
                        DataList = new List<SalaryPayoutListRowResponseModel>(),
                        TotalCount = totalCount
                    }, "Success");
                }

                var (monthStart, monthEnd) = GetPayrollMonth(request.Year, request.Month);
                // monthEnd.Day is the month's length, 28 to 31; for month 2 of a leap year it is
                // 29.
                var calendarDaysInMonth = monthEnd.Day;
                var staffIds = staffs.Select(s => s.Id).ToList();

                // A job history applies only when it is in effect on the month's first day; a
                // history starting on the 2nd or later is not used for that month.
                var jobHistories = await _context.StaffJobHistories
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) &&
                                x.EffectiveStartDate <= monthStart &&
                                (x.EffectiveEndDate == null || x.EffectiveEndDate >= monthStart))
                    .ToListAsync();
                // When several histories cover the first day, the one with the latest
                // EffectiveStartDate wins, matching the OrderByDescending and FirstOrDefaultAsync
                // in ComputeForStaffAsync.
                var jobHistoriesByStaffId = jobHistories
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => g.OrderByDescending(x => x.EffectiveStartDate).First());

                // Per-staff data is queried only for the staff on this page.
                var attendanceRows = await _context.StaffAttendances
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) &&
                                x.AttendanceDate >= monthStart && x.AttendanceDate <= monthEnd)
                    .Select(x => new { x.StaffId, x.Status })
                    .ToListAsync();
                // Staff with no attendance rows are left out of this dictionary and get
                // AttendanceCounts.None in the loop below.
                var attendanceCountsByStaffId = attendanceRows
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => CountAttendance(g.Select(x => x.Status)));

                // Only unsettled MONTHLY_CLEARING rows are fetched; the month test runs in memory
                // after ToListAsync because IsInPayrollMonth parses TargetMonth with
                // DateOnly.TryParseExact.
                var benefits = await _context.StaffBenefits
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && !x.IsSettled &&
                                x.PayoutFrequency == "MONTHLY_CLEARING")
                    .ToListAsync();
                var benefitTotalsByStaffId = benefits
                    .Where(x => IsInPayrollMonth(x.EntryDate, x.TargetMonth, monthStart))
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => g.Sum(x => x.Amount));

                var deductions = await _context.StaffDeductions
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && !x.IsSettled &&
                                x.PayoutFrequency == "MONTHLY_CLEARING")
                    .ToListAsync();
                // Deductions go through the same two-step filter as benefits, so both totals
                // follow one month rule.
                var deductionTotalsByStaffId = deductions
                    .Where(x => IsInPayrollMonth(x.EntryDate, x.TargetMonth, monthStart))
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => g.Sum(x => x.Amount));

                // Advances have no month filter: every unsettled advance of a staff member adds
                // its installment, whichever month it was taken in.
                var unsettledAdvances = await _context.StaffSalaryAdvances
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && !x.IsSettled)
                    .ToListAsync();
                var advancesByStaffId = unsettledAdvances
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // PayrollMonth is stored as the month's first day, so equality with monthStart
                // finds the row CalculateAsync wrote. ToDictionary throws if one staff member has
                // two live rows for the same month, so the list expects at most one.
                var existingPayrolls = await _context.StaffPayrolls
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && x.PayrollMonth == monthStart)
                    .ToListAsync();
                var existingPayrollsByStaffId = existingPayrolls.ToDictionary(x => x.StaffId);

                // Fetched once and shared by every row on the page; a null rule makes both the
                // absence allowance and the bonus amount zero.
                var bonusSetting = await _attendanceBonusSettingService.GetRuleForMonthAsync(
                    monthStart.Year, monthStart.Month);

                var rows = new List<SalaryPayoutListRowResponseModel>();
                foreach (var staff in staffs)
                {
                    jobHistoriesByStaffId.TryGetValue(staff.Id, out var jobHistory);
                    var hasJobHistory = jobHistory != null;

                    // Staff without an entry in a totals dictionary default to zero.
                    var totalBenefits = benefitTotalsByStaffId.TryGetValue(staff.Id, out var b) ? b : 0m;
                    var totalDeductions = deductionTotalsByStaffId.TryGetValue(staff.Id, out var d) ? d : 0m;
                    advancesByStaffId.TryGetValue(staff.Id, out var staffAdvances);
                    staffAdvances ??= new List<StaffSalaryAdvance>();
                    // Each advance adds its monthly installment capped at its remaining balance:
                    // 50,000 a month with 30,000 left adds 30,000.
                    // SettleSalaryAdvancesForPayrollAsync uses the same formula when it actually
                    // pays.
                    var advanceDeduction = staffAdvances.Sum(a => Math.Min(a.MonthlyRepaymentAmount, a.RemainingAmount));
                    // The staff member's own outstanding balance, as the detail shows it.
                    var advanceOwed = staffAdvances.Sum(a => a.RemainingAmount);
                    var attendanceCounts = attendanceCountsByStaffId.TryGetValue(staff.Id, out var ac) ? ac : AttendanceCounts.None;

                    existingPayrollsByStaffId.TryGetValue(staff.Id, out var existingPayroll);

                    // An existing payroll row for this month supplies the figures, the same way the detail screen does.
                    decimal baseSalaryUsed;
                    decimal netPayable;
                    string paymentStatus = "PENDING";

                    // A saved row replaces the live totals, so the row shows the amounts frozen at
                    // calculation time even if benefits, deductions or advances changed since;
                    // only advanceOwed stays live.
                    if (existingPayroll != null)
                    {
                        baseSalaryUsed = existingPayroll.BaseSalary;
                        netPayable = existingPayroll.NetPayable;
                        paymentStatus = existingPayroll.PaymentStatus;
                        totalBenefits = existingPayroll.TotalBenefits;
                        totalDeductions = existingPayroll.TotalDeductions;
                        advanceDeduction = existingPayroll.AdvanceDeduction;
                    }
                    else if (hasJobHistory)
                    {
                        // Staff without a saved row are computed on the fly with the same
                        // ComputeAmounts call that ComputeForStaffAsync makes, so this row matches
                        // the detail screen's preview.
                        var proratedRemainingDays = GetProratedRemainingDays(staff.JoinDate, monthStart, calendarDaysInMonth);
                        var amounts = ComputeAmounts(
                            jobHistory!.BaseSalary, calendarDaysInMonth, proratedRemainingDays,
                            attendanceCounts.MarkedDays, attendanceCounts.AbsentDays,
                            GetAllowedAbsentDays(bonusSetting), bonusSetting?.BonusAmount ?? 0m,
                            totalBenefits, totalDeductions, advanceDeduction);
                        baseSalaryUsed = amounts.BaseSalaryUsed;
                        netPayable = amounts.NetPayable;
                    }
                    else
                    {
                        // Neither existing payroll nor job history: keep zeros.
                        baseSalaryUsed = 0m;
                        netPayable = 0m;
                    }

                    // With neither a job history nor a payroll row, both flags are false and the
                    // row offers no action.
                    var (canCalculate, canPayOut) = ComputeActionFlags(hasJobHistory, existingPayroll);

                    // StaffName falls back to StaffCode when Name is null.
                    rows.Add(new SalaryPayoutListRowResponseModel
                    {
                        StaffId = staff.Id,
                        StaffCode = staff.StaffCode,
                        StaffName = staff.Name ?? staff.StaffCode,
                        Position = staff.Position,
                        TotalBenefits = totalBenefits,
                        TotalDeductions = totalDeductions,
                        AdvanceDeduction = advanceDeduction,
                        AdvanceOwed = advanceOwed,
                        NetPayable = netPayable,
                        BaseSalary = baseSalaryUsed,
                        PayrollMonth = monthStart,
                        PaymentStatus = paymentStatus,
                        HasJobHistory = hasJobHistory,
                        CanCalculate = canCalculate,
                        CanPayOut = canPayOut
                    });
                }

                return Result<PagingResponse<SalaryPayoutListRowResponseModel>>.Success(new PagingResponse<SalaryPayoutListRowResponseModel>
                {
                    DataList = rows,
                    TotalCount = totalCount
                }, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Read-only: it computes the live figures and lets BuildDetailResponse prefer the saved
        /// payroll row where one exists; nothing is written.
        /// </summary>
        public async Task<Result<SalaryPayoutDetailResponseModel>> GetDetailAsync(SalaryPayoutStaffRequestModel request)
        {
            try
            {
                // A missing or soft-deleted staff member gives a NotFound result rather than an
                // exception.
                var staff = await _context.Staff.FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);
                if (staff == null)
                {
                    return Result<SalaryPayoutDetailResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
                }

                // An out-of-range Month or Year makes the DateOnly constructor in GetPayrollMonth
                // throw ArgumentOutOfRangeException, which the catch rethrows.
                var (monthStart, monthEnd) = GetPayrollMonth(request.Year, request.Month);

                var existingPayroll = await _context.StaffPayrolls
                    .FirstOrDefaultAsync(x => !x.DelFg && x.StaffId == staff.Id && x.PayrollMonth == monthStart);

                // The live computation is needed even with a saved row, for the fields the row
                // does not store: raw salary, proration, allowed absent days and the current
                // AdvanceOwed.
                var computation = await ComputeForStaffAsync(staff, monthStart, monthEnd);

                var response = BuildDetailResponse(staff, computation, monthStart, existingPayroll);

                return Result<SalaryPayoutDetailResponseModel>.Success(response, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates or overwrites the month's payroll row from a fresh computation and sets it to
        /// CALCULATED, the state PayOutAsync requires. Recalculating a CALCULATED row replaces its
        /// figures.
        /// </summary>
        public async Task<Result<SalaryPayoutDetailResponseModel>> CalculateAsync(SalaryPayoutStaffRequestModel request)
        {
            try
            {
                var staff = await _context.Staff.FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);
                if (staff == null)
                {
                    return Result<SalaryPayoutDetailResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
                }

                var (monthStart, monthEnd) = GetPayrollMonth(request.Year, request.Month);

                var existingPayroll = await _context.StaffPayrolls
                    .FirstOrDefaultAsync(x => !x.DelFg && x.StaffId == staff.Id && x.PayrollMonth == monthStart);

                // A PAID row is refused before any computation, so amounts that have already been
                // settled are never rewritten.
                if (existingPayroll != null && existingPayroll.PaymentStatus == "PAID")
                {
                    return Result<SalaryPayoutDetailResponseModel>.ValidationError("ဤလစာကို ထုတ်ပေးပြီးဖြစ်၍ ပြန်လည်တွက်ချက်၍ မရပါ။");
                }

                var computation = await ComputeForStaffAsync(staff, monthStart, monthEnd);

                // Without a job history there is no base salary, so a validation error is returned
                // and no row is written.
                if (!computation.HasJobHistory)
                {
                    return Result<SalaryPayoutDetailResponseModel>.ValidationError("ဤဝန်ထမ်းအတွက် ယခုလ လစာနှုန်းထား မှတ်တမ်း (Job History) မရှိပါ။ Job History ထည့်သွင်းပြီးမှ ပြန်တွက်ချက်ပါ။");
                }

                // isNew is captured before existingPayroll is replaced by the new entity;
                // afterwards it is never null and could not tell an insert from an update.
                var isNew = existingPayroll == null;
                if (existingPayroll == null)
                {
                    // CreatedDate is set only here; the update path below sets ModifiedDate
                    // instead.
                    existingPayroll = new StaffPayroll
                    {
                        StaffId = staff.Id,
                        PayrollMonth = monthStart,
                        CreatedDate = _baseService.CurrentMyanmarDateTime,
                        DelFg = false,
                    };
                }

                // Every stored figure is overwritten from the one computation, so a saved row
                // never mixes old and new values. AbsenceDeduction has no column;
                // BuildDetailResponse derives it back from the NetPayable identity.
                existingPayroll.BaseSalary = computation.BaseSalaryUsed;
                existingPayroll.TotalAbsentDays = computation.TotalAbsentDays;
                existingPayroll.AttendanceBonus = computation.AttendanceBonus;
                existingPayroll.AttendanceBonusSettingId = computation.AttendanceBonusSettingId;
                existingPayroll.TotalBenefits = computation.TotalBenefits;
                existingPayroll.TotalDeductions = computation.TotalDeductions;
                existingPayroll.AdvanceDeduction = computation.AdvanceDeduction;
                existingPayroll.NetPayable = computation.NetPayable;
                existingPayroll.PaymentStatus = "CALCULATED";

                if (isNew)
                {
                    await _context.StaffPayrolls.AddAsync(existingPayroll);
                }
                else
                {
                    existingPayroll.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                    _context.StaffPayrolls.Update(existingPayroll);
                }

                // Saved before the response is built, so the returned status is the stored
                // CALCULATED.
                await _context.SaveChangesAsync();

                var response = BuildDetailResponse(staff, computation, monthStart, existingPayroll);

                return Result<SalaryPayoutDetailResponseModel>.Success(response, "လစာ တွက်ချက်မှု အောင်မြင်ပါသည်။");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Pays a CALCULATED row: checks that a fresh computation still gives the stored
        /// NetPayable, marks the row PAID, settles the benefit, deduction and advance rows, and
        /// commits only if the settled totals equal the row's frozen figures. Any throw after
        /// BeginTransactionAsync leaves the transaction uncommitted, and disposing it rolls every
        /// write back.
        /// </summary>
        public async Task<Result<SalaryPayoutDetailResponseModel>> PayOutAsync(SalaryPayoutStaffRequestModel request)
        {
            try
            {
                var staff = await _context.Staff.FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);
                if (staff == null)
                {
                    return Result<SalaryPayoutDetailResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
                }

                var (monthStart, monthEnd) = GetPayrollMonth(request.Year, request.Month);

                var existingPayroll = await _context.StaffPayrolls
                    .FirstOrDefaultAsync(x => !x.DelFg && x.StaffId == staff.Id && x.PayrollMonth == monthStart);

                // Paying requires a CALCULATED row; a missing, PENDING or already PAID row is
                // refused here before the transaction starts.
                if (existingPayroll == null || existingPayroll.PaymentStatus != "CALCULATED")
                {
                    return Result<SalaryPayoutDetailResponseModel>.ValidationError("ဤဝန်ထမ်းအတွက် ယခုလစာကို အရင်ဆုံး 'တွက်ချက်မည်' ဖြင့် တွက်ချက်ပြီးမှ ထုတ်ပေးနိုင်ပါသည်။");
                }

                // Read once, so PaidDate, ModifiedDate and every repayment row's dates share the
                // same moment.
                var paidDate = _baseService.CurrentMyanmarDateTime;

                await using var transaction = await _context.Database.BeginTransactionAsync();

                // Recompute (not trust the stale CALCULATED row) so the frozen payroll
                // amounts exactly match what gets settled.
                var freshComputation = await ComputeForStaffAsync(staff, monthStart, monthEnd);

                // Only NetPayable is compared here; the benefit, deduction and advance totals are
                // checked one by one after settlement.
                if (freshComputation.NetPayable != existingPayroll.NetPayable)
                {
                    // Transaction disposed without CommitAsync -> auto-rollback, nothing settled.
                    return Result<SalaryPayoutDetailResponseModel>.ValidationError("လစာအချက်အလက်များ ပြောင်းလဲသွားပါသည်။ 'တွက်ချက်မည်' ကို ပြန်လုပ်ပြီးမှ ထုတ်ပေးပါ။");
                }

                existingPayroll.PaymentStatus = "PAID";
                existingPayroll.PaidDate = paidDate;
                existingPayroll.ModifiedDate = paidDate;
                _context.StaffPayrolls.Update(existingPayroll);

                // Saved inside the transaction, so the PAID status is undone if settlement or
                // reconciliation below throws.
                await _context.SaveChangesAsync();

                // Settles this month's benefit/deduction rows; a failure throws and rolls back everything above.
                var settleResult = await _staffBenefitDeductionService.SettleForPayrollAsync(
                    staff.Id,
                    existingPayroll.Id,
                    freshComputation.BenefitIds,
                    freshComputation.DeductionIds);

                // The settlement receives the IDs from freshComputation, so exactly the benefit
                // and deduction rows summed into the checked NetPayable are settled. A failed
                // result or one without data throws to trigger the rollback.
                if (!settleResult.IsSuccess || settleResult.Data == null)
                {
                    throw new InvalidOperationException(
                        $"Failed to settle staff_benefit/staff_deduction rows for payroll {existingPayroll.Id}: {settleResult.Message}");
                }

                // Uses the same context, so the repayment rows and balance changes join this
                // transaction.
                var totalAdvanceDeducted = await SettleSalaryAdvancesForPayrollAsync(staff.Id, existingPayroll.Id, paidDate, _context);

                // The settled totals must match the frozen payroll amounts; otherwise fail and roll back.
                if (settleResult.Data.TotalBenefitsSettled != existingPayroll.TotalBenefits ||
                    settleResult.Data.TotalDeductionsSettled != existingPayroll.TotalDeductions ||
                    totalAdvanceDeducted != existingPayroll.AdvanceDeduction)
                {
                    throw new InvalidOperationException(
                        $"Settlement totals for payroll {existingPayroll.Id} did not reconcile against the frozen " +
                        "staff_payroll amounts (benefit/deduction/advance rows changed mid-flight) - rolling back.");
                }

                // Until this commit every write above can still be rolled back.
                await transaction.CommitAsync();

                // Recomputing after the commit picks up the reduced advance balances, so
                // AdvanceOwed in the response shows what is left after this payout, while the
                // money figures still come from the PAID row.
                var refreshedComputation = await ComputeForStaffAsync(staff, monthStart, monthEnd);
                var response = BuildDetailResponse(staff, refreshedComputation, monthStart, existingPayroll);

                return Result<SalaryPayoutDetailResponseModel>.Success(response, "လစာ ထုတ်ပေးပြီးပါပြီ။");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Payroll month = the 1st of the given year/month through the last day of that month.
        /// </summary>
        private static (DateOnly MonthStart, DateOnly MonthEnd) GetPayrollMonth(int year, int month)
        {
            // Month 13 or 0, or a year outside DateOnly's range, throws
            // ArgumentOutOfRangeException here.
            var monthStart = new DateOnly(year, month, 1);
            // Adding a month and stepping back a day gives the last day without a days-in-month
            // table: for month 2 of a leap year, the 1st of month 3 minus one day is the 29th.
            var monthEnd = monthStart.AddMonths(1).AddDays(-1);
            return (monthStart, monthEnd);
        }

        /// <summary>
        /// Derives the two action flags shared by the list and the detail screen:
        /// CanCalculate needs a job history and a payroll row that is not yet PAID;
        /// CanPayOut needs an existing payroll row in CALCULATED status, which is what
        /// PayOutAsync requires.
        /// </summary>
        private static (bool CanCalculate, bool CanPayOut) ComputeActionFlags(bool hasJobHistory, StaffPayroll? existingPayroll)
        {
            // The null-conditional makes a missing row count as not paid. With a job history: no
            // row gives (true, false), CALCULATED gives (true, true), and PAID gives (false,
            // false).
            var isPaid = existingPayroll?.PaymentStatus == "PAID";
            var canCalculate = hasJobHistory && !isPaid;
            var canPayOut = existingPayroll != null && existingPayroll.PaymentStatus == "CALCULATED";
            return (canCalculate, canPayOut);
        }

        /// <summary>
        /// Single-staff version of the list's batched computation, used by detail, calculate and
        /// pay-out. It also returns the benefit and deduction row IDs it summed, so PayOutAsync
        /// settles exactly those rows.
        /// </summary>
        private async Task<StaffPayrollComputation> ComputeForStaffAsync(Staff staff, DateOnly monthStart, DateOnly monthEnd)
        {
            var calendarDaysInMonth = monthEnd.Day;

            var jobHistory = await _context.StaffJobHistories
                .Where(x => !x.DelFg && x.StaffId == staff.Id &&
                            x.EffectiveStartDate <= monthStart &&
                            (x.EffectiveEndDate == null || x.EffectiveEndDate >= monthStart))
                .OrderByDescending(x => x.EffectiveStartDate)
                .FirstOrDefaultAsync();

            // Read before the job-history check, so AdvanceOwed and AdvanceDeduction are filled
            // even for staff without a job history.
            var unsettledAdvances = await _context.StaffSalaryAdvances
                .Where(x => !x.DelFg && x.StaffId == staff.Id && !x.IsSettled)
                .ToListAsync();
            var advanceOwed = unsettledAdvances.Sum(a => a.RemainingAmount);
            var advanceDeduction = unsettledAdvances.Sum(a => Math.Min(a.MonthlyRepaymentAmount, a.RemainingAmount));

            var bonusSetting = await _attendanceBonusSettingService.GetRuleForMonthAsync(
                monthStart.Year, monthStart.Month);
            var allowedAbsentDays = GetAllowedAbsentDays(bonusSetting);

            // The early result keeps zero amounts, empty ID lists and null proration;
            // CalculateAsync refuses it by checking HasJobHistory.
            if (jobHistory == null)
            {
                return new StaffPayrollComputation
                {
                    HasJobHistory = false,
                    CalendarDaysInMonth = calendarDaysInMonth,
                    AllowedAbsentDays = allowedAbsentDays,
                    AdvanceOwed = advanceOwed,
                    AdvanceDeduction = advanceDeduction,
                };
            }

            // --- proration (staff joined mid-month) ---
            var proratedRemainingDays = GetProratedRemainingDays(staff.JoinDate, monthStart, calendarDaysInMonth);

            // --- attendance bonus / absence deduction ---
            var attendanceStatuses = await _context.StaffAttendances
                .Where(x => !x.DelFg && x.StaffId == staff.Id &&
                            x.AttendanceDate >= monthStart && x.AttendanceDate <= monthEnd)
                .Select(x => x.Status)
                .ToListAsync();

            // Counts cover the whole calendar month, from monthStart to monthEnd, even when the
            // staff member joined mid-month.
            var counts = CountAttendance(attendanceStatuses);
            var totalAbsentDays = counts.AbsentDays;

            // --- benefits / deductions (MONTHLY_CLEARING, unsettled rows targeting this month) ---
            var benefits = await _context.StaffBenefits
                .Where(x => !x.DelFg && x.StaffId == staff.Id && !x.IsSettled &&
                            x.PayoutFrequency == "MONTHLY_CLEARING")
                .ToListAsync();
            var eligibleBenefits = benefits
                .Where(x => IsInPayrollMonth(x.EntryDate, x.TargetMonth, monthStart))
                .ToList();
            var totalBenefits = eligibleBenefits.Sum(x => x.Amount);

            var deductions = await _context.StaffDeductions
                .Where(x => !x.DelFg && x.StaffId == staff.Id && !x.IsSettled &&
                            x.PayoutFrequency == "MONTHLY_CLEARING")
                .ToListAsync();
            var eligibleDeductions = deductions
                .Where(x => IsInPayrollMonth(x.EntryDate, x.TargetMonth, monthStart))
                .ToList();
            var totalDeductions = eligibleDeductions.Sum(x => x.Amount);

            var amounts = ComputeAmounts(
                jobHistory.BaseSalary, calendarDaysInMonth, proratedRemainingDays,
                counts.MarkedDays, totalAbsentDays, allowedAbsentDays,
                bonusSetting?.BonusAmount ?? 0m, totalBenefits, totalDeductions, advanceDeduction);

            return new StaffPayrollComputation
            {
                HasJobHistory = true,
                CalendarDaysInMonth = calendarDaysInMonth,
                RawBaseSalary = jobHistory.BaseSalary,
                IsProrated = proratedRemainingDays.HasValue,
                ProratedRemainingDays = proratedRemainingDays,
                BaseSalaryUsed = amounts.BaseSalaryUsed,
                TotalAbsentDays = totalAbsentDays,
                AllowedAbsentDays = allowedAbsentDays,
                AbsenceDeduction = amounts.AbsenceDeduction,
                AttendanceBonus = amounts.AttendanceBonus,
                AttendanceBonusSettingId = bonusSetting?.Id,
                TotalBenefits = totalBenefits,
                TotalDeductions = totalDeductions,
                BenefitIds = eligibleBenefits.Select(x => x.Id).ToList(),
                DeductionIds = eligibleDeductions.Select(x => x.Id).ToList(),
                AdvanceOwed = advanceOwed,
                AdvanceDeduction = advanceDeduction,
                NetPayable = amounts.NetPayable,
            };
        }

        /// <summary>
        /// NetPayable identity: BaseSalaryUsed + AttendanceBonus + TotalBenefits
        /// - TotalDeductions - AdvanceDeduction - AbsenceDeduction = NetPayable.
        /// For a saved payroll row the AbsenceDeduction is derived back from that identity.
        /// </summary>
        private static SalaryPayoutDetailResponseModel BuildDetailResponse(
            Staff staff,
            StaffPayrollComputation computation,
            DateOnly monthStart,
            StaffPayroll? existingPayroll)
        {
            // A saved row supplies every money figure and the absence count; the computation
            // supplies only what the row does not store.
            var hasPayroll = existingPayroll != null;

            var (canCalculate, canPayOut) = ComputeActionFlags(computation.HasJobHistory, existingPayroll);

            var baseSalaryUsed = hasPayroll ? existingPayroll!.BaseSalary : computation.BaseSalaryUsed;
            var totalAbsentDays = hasPayroll ? existingPayroll!.TotalAbsentDays : computation.TotalAbsentDays;
            var attendanceBonus = hasPayroll ? existingPayroll!.AttendanceBonus : computation.AttendanceBonus;
            var attendanceBonusSettingId = hasPayroll ? existingPayroll!.AttendanceBonusSettingId : computation.AttendanceBonusSettingId;
            var totalBenefits = hasPayroll ? existingPayroll!.TotalBenefits : computation.TotalBenefits;
            var totalDeductions = hasPayroll ? existingPayroll!.TotalDeductions : computation.TotalDeductions;
            var advanceDeduction = hasPayroll ? existingPayroll!.AdvanceDeduction : computation.AdvanceDeduction;
            var netPayable = hasPayroll ? existingPayroll!.NetPayable : computation.NetPayable;
            // Example: base 200,000, bonus 0, benefits 5,000, deductions 2,000, advance 10,000 and
            // net 163,000 give 200,000 + 0 + 5,000 - 2,000 - 10,000 - 163,000 = 30,000 as the
            // absence deduction.
            var absenceDeduction = hasPayroll
                ? baseSalaryUsed + attendanceBonus + totalBenefits - totalDeductions - advanceDeduction - netPayable
                : computation.AbsenceDeduction;

            return new SalaryPayoutDetailResponseModel
            {
                StaffId = staff.Id,
                StaffCode = staff.StaffCode,
                StaffName = staff.Name ?? staff.StaffCode,
                Position = staff.Position,
                PayrollMonth = monthStart,
                CalendarDaysInMonth = computation.CalendarDaysInMonth,
                HasJobHistory = computation.HasJobHistory,
                RawBaseSalary = computation.RawBaseSalary,
                IsProrated = computation.IsProrated,
                ProratedRemainingDays = computation.ProratedRemainingDays,
                BaseSalaryUsed = baseSalaryUsed,
                TotalAbsentDays = totalAbsentDays,
                AllowedAbsentDays = computation.AllowedAbsentDays,
                AttendanceBonusApplied = attendanceBonus > 0,
                AttendanceBonus = attendanceBonus,
                AbsenceDeduction = absenceDeduction,
                AttendanceBonusSettingId = attendanceBonusSettingId,
                TotalBenefits = totalBenefits,
                TotalDeductions = totalDeductions,
                AdvanceOwed = computation.AdvanceOwed,
                AdvanceDeduction = advanceDeduction,
                NetPayable = netPayable,
                PaymentStatus = existingPayroll?.PaymentStatus ?? "PENDING",
                PaidDate = existingPayroll?.PaidDate,
                CanCalculate = canCalculate,
                CanPayOut = canPayOut,
            };
        }

        /// <summary>
        /// Returns the number of days the staff actually worked if they joined
        /// this exact payroll month (joinDate strictly after the first day of the
        /// month - a join_date of the 1st means a full month), otherwise
        /// null (no proration).
        /// </summary>
        private static int? GetProratedRemainingDays(DateOnly joinDate, DateOnly monthStart, int calendarDaysInMonth)
        {
            // A join date in any other month, earlier or later, or on the 1st gives null and so a
            // full salary. Example: a 30-day month and a join on the 11th give 30 - 11 + 1 = 20
            // days.
            var joinedThisMonth =
                joinDate.Year == monthStart.Year &&
                joinDate.Month == monthStart.Month &&
                joinDate.Day > 1;

            if (!joinedThisMonth)
            {
                return null;
            }

            // day that joined counts as 1 worked day -> remaining = days_in_month - join_day + 1
            return calendarDaysInMonth - joinDate.Day + 1;
        }

        /// <summary>
        /// Decides which month a benefit or deduction belongs to: a parseable TargetMonth wins over
        /// EntryDate, so a row entered in one month but targeting the next is counted only in the
        /// next.
        /// </summary>
        private static bool IsInPayrollMonth(DateOnly entryDate, string? targetMonth, DateOnly monthStart)
        {
            // TryParseExact with the invariant culture accepts only the exact yyyy-MM shape; a
            // full date or any other form fails and falls through to EntryDate.
            if (!string.IsNullOrWhiteSpace(targetMonth) &&
                DateOnly.TryParseExact(targetMonth, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var target))
            {
                return target.Year == monthStart.Year && target.Month == monthStart.Month;
            }

            // Fallback for any row without a usable TargetMonth value: derive from entry date.
            return entryDate.Year == monthStart.Year && entryDate.Month == monthStart.Month;
        }

        /// <summary>
        /// Without a bonus rule, zero absences are allowed.
        /// </summary>
        private static int GetAllowedAbsentDays(AttendanceBonusSettingResponseModel? bonusSetting)
        {
            return bonusSetting?.AllowedAbsentDays ?? 0;
        }

        /// <summary>
        /// ABSENT and PRESENT both count as marked days, and ABSENT also counts as absent; any
        /// other status, including a different letter case, is ignored. Example: PRESENT, ABSENT,
        /// LEAVE gives 2 marked and 1 absent.
        /// </summary>
        private static AttendanceCounts CountAttendance(IEnumerable<string> statuses)
        {
            int markedDays = 0;
            int absentDays = 0;
            foreach (var status in statuses)
            {
                if (status == "ABSENT")
                {
                    absentDays++;
                    markedDays++;
                }
                else if (status == "PRESENT")
                {
                    markedDays++;
                }
            }
            return new AttendanceCounts(markedDays, absentDays);
        }

        /// <summary>
        /// MarkedDays separates no attendance recorded from attendance recorded with no absences;
        /// ComputeAmounts pays the bonus only when at least one day is marked.
        /// </summary>
        private sealed record AttendanceCounts(int MarkedDays, int AbsentDays)
        {
            public static readonly AttendanceCounts None = new(0, 0);
        }

        /// <summary>
        /// The attendance bonus is paid when at least one day is marked and the absent
        /// days stay within the allowance. Over the allowance, each day past it is
        /// deducted at base_salary / calendar_days_in_month. When the staff joined
        /// mid-month, the salary used is base_salary * remaining_days / calendar_days.
        /// </summary>
        private static PayoutAmounts ComputeAmounts(
            decimal rawBaseSalary,
            int calendarDaysInMonth,
            int? proratedRemainingDays,
            int markedAttendanceDays,
            int totalAbsentDays,
            int allowedAbsentDays,
            decimal bonusAmount,
            decimal totalBenefits,
            decimal totalDeductions,
            decimal advanceDeduction)
        {
            // Proration rounds to 2 places, away from zero. Example: 300,000 in a 30-day month
            // joined on the 11th (20 days) gives 300,000 * 20 / 30 = 200,000.
            var baseSalaryUsed = proratedRemainingDays.HasValue && calendarDaysInMonth > 0
                ? Math.Round(rawBaseSalary * proratedRemainingDays.Value / calendarDaysInMonth, 2, MidpointRounding.AwayFromZero)
                : rawBaseSalary;

            decimal attendanceBonus = 0m;
            decimal absenceDeduction = 0m;

            // Absent days also count as marked, so with a non-negative allowance zero marked days
            // gives neither bonus nor deduction, and the deduction branch is reached only by
            // exceeding the allowance.
            if (markedAttendanceDays > 0 && totalAbsentDays <= allowedAbsentDays)
            {
                attendanceBonus = bonusAmount;
            }
            else if (totalAbsentDays > allowedAbsentDays && calendarDaysInMonth > 0)
            {
                // The daily rate uses the raw, unprorated salary even when baseSalaryUsed is
                // prorated. Example: 300,000 / 30 = 10,000 a day; 5 absences against an allowance
                // of 2 bill 3 days, a 30,000 deduction.
                var dailyRate = rawBaseSalary / calendarDaysInMonth;
                var billableAbsentDays = totalAbsentDays - allowedAbsentDays;
                absenceDeduction = Math.Round(dailyRate * billableAbsentDays, 2, MidpointRounding.AwayFromZero);
            }

            // Continuing the example with benefits 5,000, deductions 2,000 and an advance
            // installment of 10,000: 200,000 - 30,000 + 0 + 5,000 - 2,000 - 10,000 = 163,000.
            // Nothing clamps the result, so it can come out negative.
            var netPayable = Math.Round(
                baseSalaryUsed - absenceDeduction + attendanceBonus + totalBenefits - totalDeductions - advanceDeduction,
                2,
                MidpointRounding.AwayFromZero);

            return new PayoutAmounts(baseSalaryUsed, attendanceBonus, absenceDeduction, netPayable);
        }

        private sealed record PayoutAmounts(decimal BaseSalaryUsed, decimal AttendanceBonus, decimal AbsenceDeduction, decimal NetPayable);

        /// <summary>
        /// Auto Salary-Advance deduction for the current payroll month.
        /// For each unsettled advance the installment is capped at the remaining balance
        /// so it can never overpay; a repayment row is written and the advance is marked
        /// settled once its balance reaches 0. Returns the total amount deducted so
        /// PayOutAsync can reconcile it with the frozen staff_payroll.AdvanceDeduction figure.
        /// </summary>
        private static async Task<decimal> SettleSalaryAdvancesForPayrollAsync(
            int staffId,
            int payrollId,
            DateTime paidDate,
            AppDbContext context)
        {
            // Re-reads the unsettled advances inside the caller's transaction, so its total
            // differs from the earlier AdvanceDeduction only if advances changed in between, which
            // PayOutAsync then rejects.
            var unpaidAdvances = await context.StaffSalaryAdvances
                .Where(x => !x.DelFg && x.StaffId == staffId && !x.IsSettled)
                .ToListAsync();

            if (unpaidAdvances.Count == 0)
            {
                return 0m;
            }

            var repaymentDate = DateOnly.FromDateTime(paidDate);
            var repayments = new List<StaffAdvanceRepayment>();
            var touchedAdvances = new List<StaffSalaryAdvance>();
            decimal totalDeducted = 0m;

            foreach (var advance in unpaidAdvances)
            {
                // Same cap as the computed AdvanceDeduction. Example: 50,000 a month against
                // 30,000 remaining pays 30,000, leaves 0 and marks the advance settled; a zero or
                // negative installment is skipped without a repayment row.
                var installment = Math.Min(advance.MonthlyRepaymentAmount, advance.RemainingAmount);
                if (installment <= 0)
                {
                    continue;
                }

                repayments.Add(new StaffAdvanceRepayment
                {
                    AdvanceId = advance.Id,
                    PayrollId = payrollId,
                    Amount = installment,
                    RepaymentDate = repaymentDate,
                    DelFg = false,
                    CreatedDate = paidDate,
                });

                advance.RemainingAmount -= installment;
                advance.ModifiedDate = paidDate;
                if (advance.RemainingAmount <= 0)
                {
                    advance.RemainingAmount = 0;
                    advance.IsSettled = true;
                }

                touchedAdvances.Add(advance);
                totalDeducted += installment;
            }

            // When every installment was skipped, nothing is saved and the total returned is 0.
            if (repayments.Count > 0)
            {
                await context.StaffAdvanceRepayments.AddRangeAsync(repayments);
                context.StaffSalaryAdvances.UpdateRange(touchedAdvances);
                await context.SaveChangesAsync();
            }

            return totalDeducted;
        }

        /// <summary>
        /// Carries one staff member's computed month from ComputeForStaffAsync to CalculateAsync,
        /// PayOutAsync and BuildDetailResponse; a result without job history leaves every amount
        /// except the advance figures at its default.
        /// </summary>
        private sealed class StaffPayrollComputation
        {
            public bool HasJobHistory { get; set; }
            public int CalendarDaysInMonth { get; set; }
            public decimal RawBaseSalary { get; set; }
            public bool IsProrated { get; set; }
            public int? ProratedRemainingDays { get; set; }
            public decimal BaseSalaryUsed { get; set; }
            public int TotalAbsentDays { get; set; }
            public int AllowedAbsentDays { get; set; }
            public decimal AttendanceBonus { get; set; }
            public decimal AbsenceDeduction { get; set; }
            public int? AttendanceBonusSettingId { get; set; }
            public decimal TotalBenefits { get; set; }
            public decimal TotalDeductions { get; set; }
            /// <summary>
            /// Both ID lists start empty, so a result without job history never carries null lists.
            /// </summary>
            public List<int> BenefitIds { get; set; } = new();
            public List<int> DeductionIds { get; set; } = new();
            public decimal AdvanceOwed { get; set; }
            public decimal AdvanceDeduction { get; set; }
            public decimal NetPayable { get; set; }
        }
    }
}
