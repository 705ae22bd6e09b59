/*
 * Serves the calling user's own data by wrapping a UserInstanceService bound to the context's user
 * id. Reads and sub-collections pass straight through, while UpdateAsync first refuses any change
 * to login, active, owner or admin fields.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service;



internal class UserMeService : IUserMe
{
    private readonly InternalContext _internalContext;
    private readonly UserInstanceService _userInstanceService;

    public UserMeService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        // The context must already carry UserItemDto; the ! only silences the compiler, so a
        // missing user fails here.
        _userInstanceService = new UserInstanceService(_internalContext.UserItemDto!.UserId, _internalContext);
    }

    public IMembership Memberships => _userInstanceService.Memberships;

    public IAudit Audits => _userInstanceService.Audits;

    public INotification Notifications => _userInstanceService.Notifications;

    public ISubscription Subscriptions => _userInstanceService.Subscriptions;

    public IGroup Groups => _userInstanceService.Groups;

    public Task<UserDataDto> DataAsync()
    {
        return _userInstanceService.DataAsync();
    }

    public Task<UserDataDto> UpdateAsync(UserUpdateDto item)
    {
        // Any of these four fields being present throws ArgumentException, even if it matches the
        // stored value; other fields pass on unfiltered.
        if(item.LoginId.HasValue)
            throw new ArgumentException("LoginId cannot be updated");

        if (item.IsActive.HasValue)
            throw new ArgumentException("IsActive cannot be updated via the ME endpoint ");

        if (item.IsOwner.HasValue)
            throw new ArgumentException("IsOwner cannot be updated via the ME endpoint ");

        if (item.IsAdmin.HasValue)
            throw new ArgumentException("IsAdmin cannot be updated via the ME endpoint ");

        return _userInstanceService.UpdateAsync(item, true);
    }
    public async Task<string> CreateAvatar(string encodedByteArray)
    {
        return await _internalContext.Storage.CreateAvatar(encodedByteArray);
    }
}
