/*
 * Declares a break set data class that carries no properties or methods.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class BreakSetDataDto
{
}
