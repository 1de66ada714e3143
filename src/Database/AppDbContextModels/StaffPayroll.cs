/*
 * Entity row for one staff member's payroll in a month. Base salary, absent days, attendance
 * bonus, benefits, deductions and advance deduction are stored beside NetPayable as separate
 * columns, so each figure keeps the value it was written with. AttendanceBonusSettingId is
 * nullable.
 */
namespace Database.AppDbContextModels;

public partial class StaffPayroll
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public DateOnly PayrollMonth { get; set; }
    public decimal BaseSalary { get; set; }
    public int TotalAbsentDays { get; set; }
    public decimal AttendanceBonus { get; set; }
    public int? AttendanceBonusSettingId { get; set; }
    public decimal TotalBenefits { get; set; }
    public decimal TotalDeductions { get; set; }
    public decimal AdvanceDeduction { get; set; }
    public decimal NetPayable { get; set; }
    public string PaymentStatus { get; set; } = null!;
    public DateTime? PaidDate { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
