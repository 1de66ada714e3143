/*
 * Entity row pairing an effective month and allowed absent days with a bonus amount.
 */
namespace Database.AppDbContextModels;

public partial class AttendanceBonusSetting
{
    public int Id { get; set; }
    public DateOnly EffectiveMonth { get; set; }
    public int AllowedAbsentDays { get; set; }
    public decimal BonusAmount { get; set; }
    public bool DelFg { get; set; }
}
