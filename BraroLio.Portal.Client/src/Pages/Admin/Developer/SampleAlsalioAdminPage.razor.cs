using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.Admin.Developer;

[Authorize]
public partial class SampleAlsalioAdminPage : MenuPageComponentBase 
{
}
