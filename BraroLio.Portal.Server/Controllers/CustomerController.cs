/*
 * Serves an org's customers under the account resource's permissions: Create for POST and Read for
 * the rest, with a new portal per call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's customers (Portal.Client.Service's PortalCustomerService and PortalCustomerInstanceService): api/org/{org}/customer/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/customer")]
public class CustomerController : PortalControllerBase
{
    /// <summary>
    /// The resource string is the same one the accounts use, so customer access follows account
    /// permissions.
    /// </summary>
    private ICustomer Customers(string org, Permission permission) => Portal.Create(("/org/account", permission)).Org[org].Customer;

    [HttpPost]
    public Task<CustomerDataDto> Create(string org, CustomerUpdateDto item) => Customers(org, Permission.Create).CreateAsync(item);

    /// <summary>
    /// Also PortalCustomerInstanceService's DataAsync and ListAsync, which ask for the same list.
    /// </summary>
    [HttpGet]
    public Task<QueryResult<CustomerItemDto>> List(string org, [FromQuery] CustomerQueryDto query) => Customers(org, Permission.Read).ListAsync(query);

    [HttpGet("download")]
    public Task<PortalFileDataDto> Download(string org, [FromQuery] CustomerQueryDto query, string? format) =>
        Customers(org, Permission.Read).DownLoadAsync(query, format!);

    /// <summary>
    /// AllowAnonymous lets this metadata answer without sign-in despite the class's Authorize.
    /// </summary>
    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Customers(org, Permission.Read).Info();

    /// <summary>
    /// The literal download and info routes win over this parameter; the answer is the customer's
    /// accounts, not the customer's own data.
    /// </summary>
    [HttpGet("{customerCode}")]
    public Task<QueryResult<CustomerAccountDto>> Accounts(string org, string customerCode) =>
        Customers(org, Permission.Read)[customerCode].GetAccountByCustomerCodeAsync();
}
