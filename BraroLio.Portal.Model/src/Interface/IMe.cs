/*
 * Fetches and updates login data with no key argument, both returning LoginDataDto.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IMe
    {
        Task<LoginDataDto> MyDataAsync();

        Task<LoginDataDto> UpdateMeAsync(LoginUpdateDto item);
    }
}
