/*
 * Declares an empty class in the interface namespace.
 */
using FluentValidation;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class MetricUpdateDto
{
}
