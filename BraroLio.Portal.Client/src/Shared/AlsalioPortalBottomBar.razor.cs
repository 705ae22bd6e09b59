using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Shared;

[Authorize]  // NOSONAR
public partial class AlsalioPortalBottomBar : ComponentBase
{

}
