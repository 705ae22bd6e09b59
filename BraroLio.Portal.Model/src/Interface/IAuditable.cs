/*
 * Lets an entity build its own EventLog audit record from an EntityEntryModel.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Model.Interface
{
    public interface IAuditable
    {
        EventLog CreateAuditLog(EntityEntryModel entityEntry);
    }
}
