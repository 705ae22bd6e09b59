namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One document of an account.
/// </summary>
public interface IAccountDocumentInstance : IEntityInstance<AccountDocumentDataDto, AccountDocumentUpdateDto>
{
}
