/*
 * Declares a query DTO that adds nothing to QueryRequest.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface;

public class MeterDataQueryDto : QueryRequest
{
}
