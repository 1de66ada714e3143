/*
 * Entity row for one staff member. The other staff tables refer to it through integer StaffId
 * columns, since none of these classes declares navigation properties, and Name alone is nullable.
 */
namespace Database.AppDbContextModels;

public partial class Staff
{
    public int Id { get; set; }
    public string StaffCode { get; set; } = null!;
    public string? Name { get; set; }
    public string Gender { get; set; } = null!;
    public string Nrc { get; set; } = null!;
    public string Position { get; set; } = null!;
    public string Phone { get; set; } = null!;
    public string Address { get; set; } = null!;
    public DateOnly JoinDate { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
