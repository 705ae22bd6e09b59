/*
 * Declares a reconciliation result update type with no properties of its own.
 */
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class ReconciliationResultUpdateDto
{

}
