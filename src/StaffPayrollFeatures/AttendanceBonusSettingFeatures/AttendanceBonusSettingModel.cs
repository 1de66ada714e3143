/*
 * Setting row projected by GetRuleForMonthAsync. Its EffectiveMonth is compared with the first day
 * of the month asked for.
 */
namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures
{
    public class AttendanceBonusSettingResponseModel
    {
        public int Id { get; set; }
        public DateOnly EffectiveMonth { get; set; }
        public int AllowedAbsentDays { get; set; }
        public decimal BonusAmount { get; set; }
    }
}
