/*
 * Obsolete query request that adds no members to QueryRequest.
 */
using System;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Interfaces
{
    [Obsolete]
    public class OrgQueryDto : QueryRequest
    {
    }
}
