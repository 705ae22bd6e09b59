/*
 * Two values naming whether meter data comes from a site or from an account.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Service.OrgServices;

public enum MeterDataSource
{
    FromSite,
    FromAccount
}
