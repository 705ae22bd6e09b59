/*
 * Inherits every query criterion from QueryRequest and adds no dashboard-specific filters.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class DashboardQueryDto : QueryRequest
{
}
