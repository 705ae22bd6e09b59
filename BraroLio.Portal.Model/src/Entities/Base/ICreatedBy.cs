/*
 * Lets an entity carry two creator strings and a non-nullable creation timestamp.
 */
using System;

namespace BraroLio.Portal.Model.Entities.Base;

public interface ICreatedBy
{
    string CreatedBy { get; set; }

    string CreatedName { get; set; }

    DateTime CreatedUtc { get; set; }
}
