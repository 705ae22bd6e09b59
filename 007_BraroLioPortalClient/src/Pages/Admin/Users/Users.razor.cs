using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Pages.Admin.Users;

[Authorize]
public partial class Users : ComponentBase
{
}
