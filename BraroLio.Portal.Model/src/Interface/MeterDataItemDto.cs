/*
 * Declares an empty class in the interface namespace.
 */
using System.Text.Json.Serialization;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class MeterDataItemDto
{
}
