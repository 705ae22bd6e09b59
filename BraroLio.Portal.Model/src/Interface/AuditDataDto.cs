/*
 * Declares an audit data class that carries no properties or methods.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class AuditDataDto
{
}
