/*
 * Request and response shapes for the salary payout endpoints. The list request pages the staff of
 * one Year and Month. The staff request names one staff member for that month and is shared by
 * detail, calculate and payout. List rows carry per-staff totals and status, while the detail
 * model adds the attendance, proration and bonus figures.
 */
namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures
{
    public class SalaryPayoutListRequestModel
    {
        public int Year { get; set; }
        public int Month { get; set; }
        /// <summary>
        /// Null when the client sends no paging settings.
        /// </summary>
        public PageSettingModel? PageSetting { get; set; }
    }

    public class SalaryPayoutStaffRequestModel
    {
        public int StaffId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }

    public class SalaryPayoutListRowResponseModel
    {
        public int StaffId { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string StaffName { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        /// <summary>
        /// The month as a DateOnly, unlike the Year and Month integers of the requests.
        /// </summary>
        public DateOnly PayrollMonth { get; set; }
        public decimal BaseSalary { get; set; }
        public decimal TotalBenefits { get; set; }
        public decimal TotalDeductions { get; set; }
        public decimal AdvanceDeduction { get; set; }
        public decimal AdvanceOwed { get; set; }
        public decimal NetPayable { get; set; }
        public string PaymentStatus { get; set; } = string.Empty;
        public bool HasJobHistory { get; set; }
        public bool CanCalculate { get; set; }
        public bool CanPayOut { get; set; }
    }

    public class SalaryPayoutDetailResponseModel
    {
        public int StaffId { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string StaffName { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public DateOnly PayrollMonth { get; set; }
        public int CalendarDaysInMonth { get; set; }
        public bool HasJobHistory { get; set; }
        /// <summary>
        /// The detail keeps two salary figures, RawBaseSalary and BaseSalaryUsed, next to the
        /// IsProrated flag, where list rows carry only BaseSalary.
        /// </summary>
        public decimal RawBaseSalary { get; set; }
        public bool IsProrated { get; set; }
        public int? ProratedRemainingDays { get; set; }
        public decimal BaseSalaryUsed { get; set; }
        public int TotalAbsentDays { get; set; }
        public int AllowedAbsentDays { get; set; }
        public bool AttendanceBonusApplied { get; set; }
        public decimal AttendanceBonus { get; set; }
        public decimal AbsenceDeduction { get; set; }
        /// <summary>
        /// Nullable, in the shape of AttendanceBonusSettingResponseModel.Id, which
        /// GetRuleForMonthAsync answers as null when no setting is in force.
        /// </summary>
        public int? AttendanceBonusSettingId { get; set; }
        public decimal TotalBenefits { get; set; }
        public decimal TotalDeductions { get; set; }
        public decimal AdvanceOwed { get; set; }
        public decimal AdvanceDeduction { get; set; }
        public decimal NetPayable { get; set; }
        public string PaymentStatus { get; set; } = string.Empty;
        public DateTime? PaidDate { get; set; }
        public bool CanCalculate { get; set; }
        public bool CanPayOut { get; set; }
    }
}
