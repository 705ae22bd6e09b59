/*
 * Declares an empty component that requires an authorized user.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

[Authorize]
public class CaseDetailPanel : ComponentBase
{
}
