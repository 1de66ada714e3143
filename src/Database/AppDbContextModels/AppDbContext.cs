/*
 * EF Core session over the application's PostgreSQL database, with one DbSet per entity class in
 * this namespace. Program.cs registers it with Npgsql as a scoped service and calls EnsureCreated
 * on it at startup, so the schema is built from this model when the database is missing. Services
 * read and write through it within one request.
 */
using Microsoft.EntityFrameworkCore;

namespace Database.AppDbContextModels;

public partial class AppDbContext : DbContext
{
    /// <summary>
    /// The options carry the Npgsql provider and the DefaultConnection string set in Program.cs,
    /// and reach here through AddDbContext.
    /// </summary>
    public AppDbContext(DbContextOptions<AppDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Services query these sets directly; PricingTermService, for one, joins PricingTerms with
    /// Products and ProductUnits.
    /// </summary>
    public virtual DbSet<User> Users { get; set; }
    public virtual DbSet<RefreshToken> RefreshTokens { get; set; }
    public virtual DbSet<AccountsReceivable> AccountsReceivables { get; set; }
    public virtual DbSet<Product> Products { get; set; }
    public virtual DbSet<ProductUnit> ProductUnits { get; set; }
    public virtual DbSet<PricingTerm> PricingTerms { get; set; }
    public virtual DbSet<SerialTracker> SerialTrackers { get; set; }
    public virtual DbSet<Staff> Staff { get; set; }
    public virtual DbSet<StaffJobHistory> StaffJobHistories { get; set; }
    public virtual DbSet<EmergencyContact> EmergencyContacts { get; set; }
    public virtual DbSet<StaffAuditLog> StaffAuditLogs { get; set; }
    public virtual DbSet<StaffSalaryAdvance> StaffSalaryAdvances { get; set; }
    public virtual DbSet<StaffAdvanceRepayment> StaffAdvanceRepayments { get; set; }
    public virtual DbSet<StaffAttendance> StaffAttendances { get; set; }
    public virtual DbSet<StaffBenefit> StaffBenefits { get; set; }
    public virtual DbSet<StaffDeduction> StaffDeductions { get; set; }
    public virtual DbSet<StaffPayroll> StaffPayrolls { get; set; }
    public virtual DbSet<AttendanceBonusSetting> AttendanceBonusSettings { get; set; }
}
