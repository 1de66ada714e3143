/*
 * Staff shapes. One request model serves both Create and Update, and the response adds the first
 * active emergency contact's name and phone. The list request adds an IncludeDeleted switch to the
 * paging settings.
 */
namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    public class StaffRequestModel
    {
        public int Id { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Gender { get; set; } = string.Empty;
        public string Nrc { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public DateOnly JoinDate { get; set; }
        public decimal BaseSalary { get; set; }
        public string? Remark { get; set; }
        public string? EmergencyContactName { get; set; }
        public string? EmergencyContactPhone { get; set; }
        /// <summary>
        /// The relationship and address are sent on requests but do not come back on the response
        /// model.
        /// </summary>
        public string? EmergencyContactRelationship { get; set; }
        public string? EmergencyContactAddress { get; set; }
        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
    }

    public class StaffResponseModel
    {
        public int Id { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string? Name { get; set; }
        public string Gender { get; set; } = string.Empty;
        public string Nrc { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public DateOnly JoinDate { get; set; }
        public string? EmergencyContactName { get; set; }
        public string? EmergencyContactPhone { get; set; }
        /// <summary>
        /// Lets a list that includes deleted rows show which ones are deleted.
        /// </summary>
        public bool DelFg { get; set; }
    }

    public class StaffListRequestModel
    {
        public bool IncludeDeleted { get; set; }
        /// <summary>
        /// Defaults to a new PageSettingModel, so an omitted PageSetting gives page 1 with 10 rows.
        /// </summary>
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }
}
