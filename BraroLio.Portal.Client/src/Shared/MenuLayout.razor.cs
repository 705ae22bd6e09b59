using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
[Layout(typeof(MainLayout))]
public partial class MenuLayout
{
}
