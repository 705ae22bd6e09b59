using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines a summary object describing an <see cref="Entities.Audit"/>.
/// </summary>
public class AuditItemDto
{
}
