/*
 * Builds staff attendance views and records attendance marks in the StaffAttendances table,
 * working only with rows whose DelFg is false. When several live rows share a staff member and
 * date, every read path keeps only the one with the latest ModifiedDate, falling back to
 * CreatedDate. The batch writer updates that same row, so reads and writes agree on which row
 * counts. Present and absent totals always cover a whole payroll month, and that month's bonus
 * rule comes from the attendance bonus setting service; a null rule leaves the rule fields null
 * and the bonus amount at zero. The weekly grid pages through staff, the monthly payroll lists all
 * staff, and the detail view shows one staff member day by day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database.AppDbContextModels;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Mapster;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;

public class StaffAttendanceService : IStaffAttendanceService {
    /// <summary>
    /// ValidateEntry accepts only these two values, and the totals compare against the same
    /// literals, so any status added here would not be counted.
    /// </summary>
    private static readonly string[] ValidStatuses = new[] { "PRESENT", "ABSENT" };

    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    private readonly IAttendanceBonusSettingService _attendanceBonusSettingService;

    public StaffAttendanceService(AppDbContext context, IBaseService baseService, IAttendanceBonusSettingService attendanceBonusSettingService) {
        _context = context;
        _baseService = baseService;
        _attendanceBonusSettingService = attendanceBonusSettingService;
    }

    /// <summary>
    /// Returns one page of staff rows, each with a cell for every day from WeekStart to WeekEnd
    /// inclusive. Present and absent totals come from the separate PayrollYear/PayrollMonth, and
    /// nothing checks that the week falls inside that month.
    /// </summary>
    public async Task<Result<PagingResponse<StaffAttendanceGridRowResponseModel>>> GetWeeklyGridAsync(StaffAttendanceGridRequestModel request) {
        try {
            // Only a reversed range is rejected; equal start and end dates give a one-day grid.
            if (request.WeekEnd < request.WeekStart) {
                return Result<PagingResponse<StaffAttendanceGridRowResponseModel>>.ValidationError("ရက်စွဲအပိုင်းအခြား မမှန်ကန်ပါ။");
            }
            PageSettingModel pageSetting = request.PageSetting ?? new PageSettingModel();

            IQueryable<Staff> staffQueryable = _context.Staff.Where(x => !x.DelFg).OrderBy(x => x.StaffCode);
            // Search runs before Sort and paging, so the search filter on StaffCode and Name
            // narrows both the page and the count.
            staffQueryable = staffQueryable.Search(pageSetting, new List<string> { "StaffCode", "Name" });
            staffQueryable = staffQueryable.Sort(pageSetting);
            // The count is taken before Skip/Take, so TotalCount is the filtered total, not the
            // page size.
            int totalCount = await staffQueryable.CountAsync();
            // With PageNo 3 and PageSize 20, this skips 40 staff and takes up to 20.
            List<Staff> staffList = await staffQueryable.Skip((pageSetting.PageNo - 1) * pageSetting.PageSize).Take(pageSetting.PageSize).ToListAsync();
            // A page past the end returns an empty list but still reports the real TotalCount.
            if (staffList.Count == 0) {
                return Result<PagingResponse<StaffAttendanceGridRowResponseModel>>.Success(
                    new PagingResponse<StaffAttendanceGridRowResponseModel> {
                        DataList = new List<StaffAttendanceGridRowResponseModel>(),
                        TotalCount = totalCount
                    });
            }
            List<int> staffIds = staffList.Select(s => s.Id).ToList();

            // Names are loaded for all live staff, not just this page, because a supervisor may
            // not be on the page. A supervisor id missing from this map shows as "-".
            Dictionary<int, string> staffNameById = await _context.Staff.Where(x => !x.DelFg).ToDictionaryAsync(s => s.Id, s => s.Name ?? s.StaffCode);

            // Week rows are limited to this page's staff, so the later grouping only ever sees
            // page members.
            List<StaffAttendance> weekRows = await _context.StaffAttendances
                .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && x.AttendanceDate >= request.WeekStart && x.AttendanceDate <= request.WeekEnd)
                .ToListAsync();
            Dictionary<int, List<StaffAttendance>> weekByStaff = weekRows.GroupBy(x => x.StaffId).ToDictionary(g => g.Key, g => g.ToList());

            AttendanceBonusSettingResponseModel? applicableRule = await _attendanceBonusSettingService.GetRuleForMonthAsync(request.PayrollYear, request.PayrollMonth);

            DateOnly monthStart = new DateOnly(request.PayrollYear, request.PayrollMonth, 1);
            // Adding a month and stepping back one day gives the last day of the month, for
            // example the 29th for February in a leap year. An out-of-range year or month makes
            // the DateOnly constructor throw.
            DateOnly monthEnd = monthStart.AddMonths(1).AddDays(-1);
            List<StaffAttendance> monthRows = await _context.StaffAttendances
                .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && x.AttendanceDate >= monthStart && x.AttendanceDate <= monthEnd)
                .ToListAsync();
            Dictionary<int, List<StaffAttendance>> monthByStaff = monthRows.GroupBy(x => x.StaffId).ToDictionary(g => g.Key, g => g.ToList());

            List<DateOnly> weekDates = new List<DateOnly>();
            // The loop is inclusive at both ends, so Monday to Sunday gives seven cells.
            for (DateOnly d = request.WeekStart; d <= request.WeekEnd; d = d.AddDays(1)) {
                weekDates.Add(d);
            }

            List<StaffAttendanceGridRowResponseModel> rows = new List<StaffAttendanceGridRowResponseModel>();
            foreach (Staff staff in staffList) {
                List<StaffAttendance> staffWeekRows = weekByStaff.GetValueOrDefault(staff.Id) ?? new List<StaffAttendance>();
                // Duplicate rows for one date collapse to the most recently modified or created
                // row, which becomes the cell's status.
                Dictionary<DateOnly, StaffAttendance> weekRowsByDate = staffWeekRows.GroupBy(x => x.AttendanceDate).ToDictionary(
                    g => g.Key,
                    g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First()
                );

                // Days without a row get a null Status, which keeps unmarked days distinct from
                // ABSENT.
                List<StaffAttendanceDayCellResponseModel> days = weekDates.Select(d => new StaffAttendanceDayCellResponseModel {
                    AttendanceDate = d,
                    Status = weekRowsByDate.TryGetValue(d, out StaffAttendance? existing) ? existing.Status : null
                }).ToList();

                List<StaffAttendance> staffMonthRows = monthByStaff.GetValueOrDefault(staff.Id) ?? new List<StaffAttendance>();
                // Totals are deduplicated by date so that a date with two live rows is counted
                // once. They cover the whole payroll month, not just the displayed week.
                List<StaffAttendance> staffMonthRowsByDate = staffMonthRows.GroupBy(x => x.AttendanceDate).Select(g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First()).ToList();
                int totalPresent = staffMonthRowsByDate.Count(x => x.Status == "PRESENT");
                int totalAbsent = staffMonthRowsByDate.Count(x => x.Status == "ABSENT");

                // The supervisor comes from the latest-dated week row with a positive
                // SupervisorId. Rows are not deduplicated here. With no such row, SupervisorId
                // becomes 0 and the name becomes "-".
                int? supervisorId = staffWeekRows.Where(x => x.SupervisorId > 0).OrderByDescending(x => x.AttendanceDate).Select(x => (int?)x.SupervisorId).FirstOrDefault();
                string supervisorName = supervisorId.HasValue && staffNameById.TryGetValue(supervisorId.Value, out string? supName) ? supName : "-";

                // The rule fields are identical on every row because one rule is fetched for the
                // month. This grid does not compute BonusEarned.
                rows.Add(new StaffAttendanceGridRowResponseModel {
                    StaffId = staff.Id,
                    StaffCode = staff.StaffCode,
                    StaffName = staff.Name ?? staff.StaffCode,
                    SupervisorId = supervisorId.GetValueOrDefault(),
                    SupervisorName = supervisorName,
                    Days = days,
                    TotalPresentDays = totalPresent,
                    TotalAbsentDays = totalAbsent,
                    AppliedRuleId = applicableRule?.Id,
                    AppliedRuleEffectiveMonth = applicableRule?.EffectiveMonth,
                    AllowedAbsentDaysForMonth = applicableRule?.AllowedAbsentDays,
                    BonusAmount = applicableRule?.BonusAmount ?? 0
                });
            }

            return Result<PagingResponse<StaffAttendanceGridRowResponseModel>>.Success(
                new PagingResponse<StaffAttendanceGridRowResponseModel> {
                    DataList = rows,
                    TotalCount = totalCount
                });
        } catch (Exception) {
            throw;
        }
    }

    /// <summary>
    /// Lists every live staff member in StaffCode order, without paging, including staff with no
    /// attendance in the month.
    /// </summary>
    public async Task<Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>> GetMonthlyPayrollAsync(StaffAttendanceMonthlyPayrollRequestModel request) {
        try {
            DateOnly monthStart = new DateOnly(request.Year, request.Month, 1);
            DateOnly monthEnd = monthStart.AddMonths(1).AddDays(-1);

            List<Staff> staffList = await _context.Staff.Where(x => !x.DelFg).OrderBy(x => x.StaffCode).ToListAsync();
            if (staffList.Count == 0) {
                return Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>.Success(new List<StaffAttendanceMonthlyPayrollRowResponseModel>());
            }

            // Rows for the whole month are loaded for all staff. Rows belonging to staff outside
            // staffList are grouped but never looked up.
            List<StaffAttendance> monthRows = await _context.StaffAttendances
                .Where(x => !x.DelFg && x.AttendanceDate >= monthStart && x.AttendanceDate <= monthEnd)
                .ToListAsync();
            Dictionary<int, List<StaffAttendance>> attendanceByStaff = monthRows.GroupBy(x => x.StaffId).ToDictionary(g => g.Key, g => g.ToList());

            AttendanceBonusSettingResponseModel? applicableRule = await _attendanceBonusSettingService.GetRuleForMonthAsync(request.Year, request.Month);

            List<StaffAttendanceMonthlyPayrollRowResponseModel> rows = new List<StaffAttendanceMonthlyPayrollRowResponseModel>();
            foreach (Staff staff in staffList) {
                // TryGetValue leaves staffRows null for staff with no rows, and the next line
                // replaces it with an empty list.
                attendanceByStaff.TryGetValue(staff.Id, out List<StaffAttendance>? staffRows);
                staffRows ??= new List<StaffAttendance>();
                List<StaffAttendance> dedupedRows = staffRows.GroupBy(x => x.AttendanceDate).Select(g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First()).ToList();

                int totalPresent = dedupedRows.Count(x => x.Status == "PRESENT");
                int totalAbsent = dedupedRows.Count(x => x.Status == "ABSENT");

                rows.Add(new StaffAttendanceMonthlyPayrollRowResponseModel {
                    StaffId = staff.Id,
                    StaffCode = staff.StaffCode,
                    StaffName = staff.Name ?? staff.StaffCode,
                    TotalPresentDays = totalPresent,
                    TotalAbsentDays = totalAbsent,
                    AppliedRuleId = applicableRule?.Id,
                    AppliedRuleEffectiveMonth = applicableRule?.EffectiveMonth,
                    AllowedAbsentDays = applicableRule?.AllowedAbsentDays,
                    BonusAmount = applicableRule?.BonusAmount ?? 0,
                    BonusEarned = applicableRule != null && (totalPresent + totalAbsent) > 0 && totalAbsent <= applicableRule.AllowedAbsentDays
                });
            }

            return Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>.Success(rows);
        } catch (Exception) {
            throw;
        }
    }

    /// <summary>
    /// Entries are handled one by one. An invalid entry is recorded as a failure without stopping
    /// the others, and all valid changes are saved together in a single SaveChangesAsync call.
    /// </summary>
    public async Task<Result<StaffAttendanceMarkBatchResponseModel>> MarkAttendanceBatchAsync(StaffAttendanceMarkBatchRequestModel request) {
        try {
            // A null Entries list is treated as empty and rejected.
            List<StaffAttendanceMarkRequestModel> entries = request.Entries ?? new List<StaffAttendanceMarkRequestModel>();
            if (entries.Count == 0) {
                return Result<StaffAttendanceMarkBatchResponseModel>.ValidationError("မှတ်တမ်း ထည့်သွင်းရန် လိုအပ်ပါသည်။");
            }

            // Filtering staff ids and dates separately can fetch pairs that are not in the batch.
            // For example, sending A/day1 and B/day2 also loads A/day2, but such extra rows are
            // never looked up.
            List<int> staffIds = entries.Select(e => e.StaffId).Distinct().ToList();
            List<DateOnly> dates = entries.Select(e => e.AttendanceDate).Distinct().ToList();
            // Keyed on (StaffId, AttendanceDate). Where several non-deleted rows share a pair, the
            // latest is kept and updated, the same rule the read paths use, so it is the one shown.
            Dictionary<(int StaffId, DateOnly AttendanceDate), StaffAttendance> existingByKey = (await _context.StaffAttendances
                .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && dates.Contains(x.AttendanceDate))
                .ToListAsync())
                .GroupBy(x => (x.StaffId, x.AttendanceDate))
                .ToDictionary(g => g.Key, g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First());

            // Entries for the same pair with no existing row collapse into one new row, and the
            // later entry's values win.
            Dictionary<(int StaffId, DateOnly AttendanceDate), StaffAttendance> stagedNewByKey = new Dictionary<(int, DateOnly), StaffAttendance>();
            // A HashSet ensures that a row hit by several entries is passed to UpdateRange only
            // once.
            HashSet<StaffAttendance> updatedEntities = new HashSet<StaffAttendance>();
            // The whole batch shares one timestamp, so all inserted and updated rows carry the
            // same time.
            DateTime now = _baseService.CurrentMyanmarDateTime;

            List<StaffAttendanceMarkResultModel> results = new List<StaffAttendanceMarkResultModel>(entries.Count);
            foreach (StaffAttendanceMarkRequestModel entry in entries) {
                // Validation runs after the lookup query, so invalid entries can still widen that
                // query but change nothing.
                string? validationError = ValidateEntry(entry);
                if (validationError != null) {
                    results.Add(BuildResult(entry, false, validationError));
                    continue;
                }

                (int StaffId, DateOnly AttendanceDate) key = (entry.StaffId, entry.AttendanceDate);
                // Fields are overwritten in entry order, so the last entry for a pair decides the
                // stored values.
                if (existingByKey.TryGetValue(key, out StaffAttendance? existing)) {
                    existing.Status = entry.Status;
                    existing.SupervisorId = entry.SupervisorId;
                    existing.Remark = entry.Remark;
                    existing.ModifiedDate = now;
                    updatedEntities.Add(existing);
                } else if (stagedNewByKey.TryGetValue(key, out StaffAttendance? stagedNew)) {
                    stagedNew.Status = entry.Status;
                    stagedNew.SupervisorId = entry.SupervisorId;
                    stagedNew.Remark = entry.Remark;
                } else {
                    // Mapster copies the matching properties from the entry, and CreatedDate and
                    // DelFg are then set explicitly.
                    StaffAttendance newRow = entry.Adapt<StaffAttendance>();
                    newRow.CreatedDate = now;
                    newRow.DelFg = false;
                    stagedNewByKey[key] = newRow;
                }
                // Each duplicate entry gets its own success result, so two entries for one pair
                // report two successes for a single row.
                results.Add(BuildResult(entry, true));
            }

            if (stagedNewByKey.Count > 0) {
                await _context.StaffAttendances.AddRangeAsync(stagedNewByKey.Values);
            }
            if (updatedEntities.Count > 0) {
                _context.StaffAttendances.UpdateRange(updatedEntities);
            }
            // If every entry fails validation, nothing is saved and the call still returns
            // Success, carrying the failure counts.
            if (stagedNewByKey.Count > 0 || updatedEntities.Count > 0) {
                await _context.SaveChangesAsync();
            }

            StaffAttendanceMarkBatchResponseModel response = new StaffAttendanceMarkBatchResponseModel {
                Results = results,
                SuccessCount = results.Count(r => r.IsSuccess),
                FailureCount = results.Count(r => !r.IsSuccess)
            };
            // A batch with no failures uses the formatted success text; otherwise the message
            // reports the success and failure counts.
            string message = response.FailureCount == 0 ? "{0} is updated successfully.".Format("Attendance") : $"{response.SuccessCount} အောင်မြင်၊ {response.FailureCount} မအောင်မြင်ပါ။";
            return Result<StaffAttendanceMarkBatchResponseModel>.Success(response, message);
        } catch (Exception) {
            throw;
        }
    }

    /// <summary>
    /// Checks staff, then date, then status, and returns the first failing message, or null when
    /// the entry is valid.
    /// </summary>
    private static string? ValidateEntry(StaffAttendanceMarkRequestModel entry) {
        if (entry.StaffId <= 0) {
            return "ဝန်ထမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။";
        }
        // An unset AttendanceDate arrives as the default DateOnly value and is rejected.
        if (entry.AttendanceDate == default) {
            return "ရက်စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
        }
        // Contains uses default string equality, so the check is case-sensitive: "present" fails,
        // and a null Status also fails.
        if (!ValidStatuses.Contains(entry.Status)) {
            return "အခြေအနေ မမှန်ကန်ပါ။ (PRESENT / ABSENT သာ ရွေးချယ်နိုင်ပါသည်)";
        }
        return null;
    }

    /// <summary>
    /// Message stays null for successful entries.
    /// </summary>
    private static StaffAttendanceMarkResultModel BuildResult(StaffAttendanceMarkRequestModel entry, bool isSuccess, string? message = null) {
        return new StaffAttendanceMarkResultModel {
            StaffId = entry.StaffId,
            AttendanceDate = entry.AttendanceDate,
            IsSuccess = isSuccess,
            Message = message
        };
    }

    /// <summary>
    /// Returns one staff member's attendance for a whole payroll month, with a cell for every
    /// calendar day.
    /// </summary>
    public async Task<Result<StaffAttendanceDetailResponseModel>> GetStaffDetailAsync(StaffAttendanceDetailRequestModel request) {
        try {
            // A staff member marked deleted is reported as not found, and the method returns
            // before fetching any attendance or rule.
            Staff? staff = await _context.Staff.FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);
            if (staff == null) {
                return Result<StaffAttendanceDetailResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
            }

            DateOnly periodStart = new DateOnly(request.PayrollYear, request.PayrollMonth, 1);
            DateOnly periodEnd = periodStart.AddMonths(1).AddDays(-1);

            List<StaffAttendance> rows = await _context.StaffAttendances
                .Where(x => x.StaffId == request.StaffId && !x.DelFg && x.AttendanceDate >= periodStart && x.AttendanceDate <= periodEnd)
                .ToListAsync();
            Dictionary<DateOnly, StaffAttendance> rowsByDate = rows.GroupBy(x => x.AttendanceDate).ToDictionary(
                g => g.Key,
                g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First()
            );

            List<StaffAttendanceDayCellResponseModel> days = new List<StaffAttendanceDayCellResponseModel>();
            // There is one cell per calendar day, so a month has 28 to 31 cells, and unmarked days
            // hold a null Status.
            for (DateOnly d = periodStart; d <= periodEnd; d = d.AddDays(1)) {
                days.Add(new StaffAttendanceDayCellResponseModel {
                    AttendanceDate = d,
                    Status = rowsByDate.TryGetValue(d, out StaffAttendance? existing) ? existing.Status : null
                });
            }

            // Counting the cells gives the same deduplicated totals as the payroll path, because
            // each cell already holds one status per date.
            int presentCount = days.Count(d => d.Status == "PRESENT");
            int absentCount = days.Count(d => d.Status == "ABSENT");

            AttendanceBonusSettingResponseModel? applicableRule = await _attendanceBonusSettingService.GetRuleForMonthAsync(request.PayrollYear, request.PayrollMonth);

            return Result<StaffAttendanceDetailResponseModel>.Success(new StaffAttendanceDetailResponseModel {
                StaffId = staff.Id,
                StaffCode = staff.StaffCode,
                StaffName = staff.Name ?? staff.StaffCode,
                PeriodStart = periodStart,
                PeriodEnd = periodEnd,
                Days = days,
                TotalPresentDays = presentCount,
                TotalAbsentDays = absentCount,
                AppliedRuleId = applicableRule?.Id,
                AppliedRuleEffectiveMonth = applicableRule?.EffectiveMonth,
                AllowedAbsentDays = applicableRule?.AllowedAbsentDays,
                BonusAmount = applicableRule?.BonusAmount ?? 0,
                BonusEarned = applicableRule != null && (presentCount + absentCount) > 0 && absentCount <= applicableRule.AllowedAbsentDays
            });
        } catch (Exception) {
            throw;
        }
    }
}
