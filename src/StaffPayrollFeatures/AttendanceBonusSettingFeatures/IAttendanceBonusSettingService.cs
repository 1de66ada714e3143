namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures
{
    public interface IAttendanceBonusSettingService
    {
        /// <summary>
        /// The setting in force for the month, or null when there is none.
        /// </summary>
        Task<AttendanceBonusSettingResponseModel?> GetRuleForMonthAsync(int year, int month);
    }
}
