using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines a request contract to update an existing <see cref="Entities.Audit"/>.
/// </summary>
public class AuditUpdateDto
{
}
