using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines a request contract to update an existing <see cref="Billing"/>.
/// </summary>
public class BillingUpdateDto
{
}
