/*
 * Request and response shapes for the attendance endpoints. The weekly grid and the staff detail
 * both return day cells of a date and an optional status, plus present and absent totals and the
 * applied bonus rule. The monthly payroll rows keep the totals and the rule but have no day cells.
 * Marking is done in batches and answered entry by entry.
 */
namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures
{
    public class StaffAttendanceGridRequestModel
    {
        /// <summary>
        /// The week range and the payroll month travel as separate fields.
        /// </summary>
        public DateOnly WeekStart { get; set; }
        public DateOnly WeekEnd { get; set; }
        public int PayrollYear { get; set; }
        public int PayrollMonth { get; set; }
        public PageSettingModel? PageSetting { get; set; }
    }

    public class StaffAttendanceDayCellResponseModel
    {
        public DateOnly AttendanceDate { get; set; }
        /// <summary>
        /// Nullable, so a day cell may carry no status.
        /// </summary>
        public string? Status { get; set; }
    }

    public class StaffAttendanceGridRowResponseModel
    {
        public int StaffId { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string StaffName { get; set; } = string.Empty;
        public int SupervisorId { get; set; }
        public string SupervisorName { get; set; } = string.Empty;
        public List<StaffAttendanceDayCellResponseModel> Days { get; set; } = new();
        public int TotalPresentDays { get; set; }
        public int TotalAbsentDays { get; set; }
        /// <summary>
        /// The rule fields are nullable and match the shape of
        /// AttendanceBonusSettingResponseModel's Id, EffectiveMonth and AllowedAbsentDays.
        /// GetRuleForMonthAsync answers that model as null when no setting is in force.
        /// </summary>
        public int? AppliedRuleId { get; set; }
        public DateOnly? AppliedRuleEffectiveMonth { get; set; }
        public int? AllowedAbsentDaysForMonth { get; set; }
        /// <summary>
        /// BonusAmount is a plain decimal, so it stays 0 where no value is set.
        /// </summary>
        public decimal BonusAmount { get; set; }
    }

    public class StaffAttendanceMonthlyPayrollRequestModel
    {
        public int Year { get; set; }
        public int Month { get; set; }
    }

    public class StaffAttendanceMonthlyPayrollRowResponseModel
    {
        public int StaffId { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string StaffName { get; set; } = string.Empty;
        public int TotalPresentDays { get; set; }
        public int TotalAbsentDays { get; set; }
        public int? AppliedRuleId { get; set; }
        public DateOnly? AppliedRuleEffectiveMonth { get; set; }
        public int? AllowedAbsentDays { get; set; }
        public decimal BonusAmount { get; set; }
        /// <summary>
        /// BonusEarned adds a yes-or-no flag beside the amount; the grid row has no such flag.
        /// </summary>
        public bool BonusEarned { get; set; }
    }

    public class StaffAttendanceMarkRequestModel
    {
        public int StaffId { get; set; }
        public DateOnly AttendanceDate { get; set; }
        /// <summary>
        /// Status is a string, matching the optional string Status of a day cell.
        /// </summary>
        public string Status { get; set; } = string.Empty;
        public int SupervisorId { get; set; }
        public string? Remark { get; set; }
    }

    public class StaffAttendanceMarkBatchRequestModel
    {
        /// <summary>
        /// Null when the body omits Entries.
        /// </summary>
        public List<StaffAttendanceMarkRequestModel>? Entries { get; set; }
    }

    public class StaffAttendanceMarkResultModel
    {
        /// <summary>
        /// StaffId and AttendanceDate identify which entry of the batch this result answers.
        /// </summary>
        public int StaffId { get; set; }
        public DateOnly AttendanceDate { get; set; }
        public bool IsSuccess { get; set; }
        public string? Message { get; set; }
    }

    public class StaffAttendanceMarkBatchResponseModel
    {
        public List<StaffAttendanceMarkResultModel> Results { get; set; } = new();
        public int SuccessCount { get; set; }
        public int FailureCount { get; set; }
    }

    public class StaffAttendanceDetailRequestModel
    {
        public int StaffId { get; set; }
        public int PayrollYear { get; set; }
        public int PayrollMonth { get; set; }
    }

    public class StaffAttendanceDetailResponseModel
    {
        public int StaffId { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string StaffName { get; set; } = string.Empty;
        /// <summary>
        /// PeriodStart and PeriodEnd are returned, although the request names only a payroll year
        /// and month.
        /// </summary>
        public DateOnly PeriodStart { get; set; }
        public DateOnly PeriodEnd { get; set; }
        public List<StaffAttendanceDayCellResponseModel> Days { get; set; } = new();
        public int TotalPresentDays { get; set; }
        public int TotalAbsentDays { get; set; }
        public int? AppliedRuleId { get; set; }
        public DateOnly? AppliedRuleEffectiveMonth { get; set; }
        public int? AllowedAbsentDays { get; set; }
        public decimal BonusAmount { get; set; }
        public bool BonusEarned { get; set; }
    }
}
