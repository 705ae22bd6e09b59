namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// A user with activation, memberships, groups, audits, notifications and subscriptions.
    /// </summary>
    public interface IUserInstance: IEntityInstance<UserDataDto, UserUpdateDto>
    {
        /// <summary>
        /// Indicates if the service is activated.
        /// </summary>
        /// <returns></returns>
        Task<LoginDataDto> DeActivateAsync();

        /// <summary>
        /// Indicates if the service is activated.
        /// </summary>
        /// <returns></returns>
        Task<LoginDataDto> ActivateAsync();
        
        IMembership Memberships { get; }
        
        IGroup Groups { get; }
        
        IAudit Audits { get; }
        
        INotification Notifications { get; }
        
        ISubscription Subscriptions { get; }

        /// <summary>
        /// Sets the active flag from the argument and returns the user.
        /// </summary>
        Task<UserDataDto> UpdateActiveStatusAsync(bool isActive);

        /// <summary>
        /// Links records such as accounts to the user in one call.
        /// </summary>
        Task CreateUserAccountsAsync(UserAssociateRecordsDto userUpdateDto);
    }


    /// <summary>
    /// Current user's own data, without an id.
    /// </summary>
    public interface IUserMe
    {
        IMembership Memberships { get; }

        IAudit Audits { get; }

        IGroup Groups { get;}

        INotification Notifications { get; }

        ISubscription Subscriptions { get; }

        Task<UserDataDto> DataAsync();

        Task<UserDataDto> UpdateAsync(UserUpdateDto item);

        /// <summary>
        /// Takes the image as an encoded string and returns a string result.
        /// </summary>
        Task<string> CreateAvatar(string encodedByteArray);
    }

    /// <summary>
    /// The users of an org (or of a group or resource).
    /// </summary>
    public interface IUser : IEntity<IUserInstance, UserDataDto, UserUpdateDto, UserQueryDto, UserItemDto>
    {
    }
}
