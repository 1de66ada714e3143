/*
 * Startup for the web API. It registers the Npgsql-backed AppDbContext and binds the CustomSetting
 * section to CustomSettingModel, then adds each feature service as scoped. After configuring
 * controller binding, it makes sure the database exists and serves the mapped controllers. Scoped
 * lifetimes give each request one AppDbContext, which every service resolved in that request
 * shares.
 */
using Database.AppDbContextModels;
using Domain.Features.AuthFeatures;
using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using Domain.Features.MasterSetupFeatures.PricingTermFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.SerialTrackerFeatures;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Microsoft.EntityFrameworkCore;
using Shared.Base;
using Shared.Models;

// The services write both local (Myanmar) and UTC DateTime values into the same kind of column.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

// The builder is created after the Npgsql switch above, which has to be set before Npgsql first
// reads it.
var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<AppDbContext>(options =>
    options.UseNpgsql(builder.Configuration.GetConnectionString("DefaultConnection")));
// This section is what the controllers receive through IOptionsMonitor<CustomSettingModel>.
builder.Services.Configure<CustomSettingModel>(builder.Configuration.GetSection("CustomSetting"));

// Every service is scoped, the same lifetime as AppDbContext, so one instance lives for each
// request.
builder.Services.AddScoped<IBaseService, BaseService>();
builder.Services.AddScoped<ISerialTrackerService, SerialTrackerService>();
builder.Services.AddScoped<IAuthService, AuthService>();
builder.Services.AddScoped<IAccountsReceivableService, AccountsReceivableService>();
builder.Services.AddScoped<IPricingTermService, PricingTermService>();
builder.Services.AddScoped<IProductUnitService, ProductUnitService>();
builder.Services.AddScoped<IStaffService, StaffService>();
builder.Services.AddScoped<IAttendanceBonusSettingService, AttendanceBonusSettingService>();
builder.Services.AddScoped<IStaffAttendanceService, StaffAttendanceService>();
builder.Services.AddScoped<IStaffBenefitDeductionService, StaffBenefitDeductionService>();
builder.Services.AddScoped<ISalaryPayoutService, SalaryPayoutService>();

// GetAll needs no payload, so an empty body binds as null, and the unused object parameter is
// not implicitly required, instead of failing.
builder.Services.AddControllers(options =>
{
    options.AllowEmptyInputInBodyModelBinding = true;
    options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
});

var app = builder.Build();

// A scope is needed because AppDbContext is scoped. EnsureCreated creates the database and tables
// from the model when they are absent but never alters an existing schema, so model changes do not
// reach an existing database through this call.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.EnsureCreated();
}

// Maps the attribute-routed controllers, whose HttpPost templates set each action's path.
app.MapControllers();

app.Run();
