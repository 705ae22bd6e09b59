using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
