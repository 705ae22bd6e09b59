/*
 * Empty service class with only a parameterless constructor.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Service.OrgServices;

public class AccountDocumentInstanceService
{

    public AccountDocumentInstanceService(){ }
}
