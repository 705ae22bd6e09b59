/*
 * Interaction query model carrying only what it inherits from QueryRequest.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class InteractionQueryDto : QueryRequest
{



}
