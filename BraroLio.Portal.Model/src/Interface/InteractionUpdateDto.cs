/*
 * Update model for an interaction; it declares no members of its own.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class InteractionUpdateDto
{

}
