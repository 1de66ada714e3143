/*
 * Entity row storing the last number reached for each Prefix.
 */
namespace Database.AppDbContextModels;

public partial class SerialTracker
{
    public int Id { get; set; }
    public string Prefix { get; set; } = null!;
    public int LastNumber { get; set; }
}
