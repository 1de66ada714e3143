/*
 * Builds the query behind staff reads as an IQueryable of response models. Nothing runs until a
 * caller enumerates it, so paging or search can still be added on top.
 */
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    public partial class StaffService
    {
        /// <summary>
        /// The emergency contact shown is the lowest-Id active one, the contact that
        /// UpsertEmergencyContactAsync keeps in sync.
        /// </summary>
        private IQueryable<StaffResponseModel> GetQuery(bool includeDeleted)
        {
            var query = _context.Staff.AsQueryable();
            if (!includeDeleted)
            {
                // Without includeDeleted, rows with DelFg set are dropped before the projection.
                query = query.Where(x => !x.DelFg);
            }

            // The first projection pairs each staff row with its contact subquery once, so the
            // second projection can read Contact several times. A staff member with no active
            // contact gets a null name and phone.
            return query.Select(x => new
            {
                Staff = x,
                Contact = _context.EmergencyContacts
                    .Where(c => c.StaffId == x.Id && !c.DelFg)
                    .OrderBy(c => c.Id)
                    .FirstOrDefault()
            }).Select(x => new StaffResponseModel
            {
                Id = x.Staff.Id,
                StaffCode = x.Staff.StaffCode,
                Name = x.Staff.Name,
                Gender = x.Staff.Gender,
                Nrc = x.Staff.Nrc,
                Position = x.Staff.Position,
                Phone = x.Staff.Phone,
                Address = x.Staff.Address,
                JoinDate = x.Staff.JoinDate,
                EmergencyContactName = x.Contact != null ? x.Contact.ContactName : null,
                EmergencyContactPhone = x.Contact != null ? x.Contact.Phone : null,
                DelFg = x.Staff.DelFg
            });
        }
    }
}
