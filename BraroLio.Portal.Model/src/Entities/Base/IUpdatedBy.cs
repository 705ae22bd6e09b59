/*
 * Lets an entity carry two updater strings and a nullable update timestamp, unlike the required
 * creation time in ICreatedBy.
 */
using System;

namespace BraroLio.Portal.Model.Entities.Base;

public interface IUpdatedBy
{
    string UpdatedBy { get; set; }

    string UpdatedName { get; set; }

    DateTime? UpdatedUtc { get; set; }
}
