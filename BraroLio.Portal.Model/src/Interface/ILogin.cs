namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Logins, with access to the signed-in user through Me.
    /// </summary>
    public interface ILogin : IEntity<ILoginInstance, LoginDataDto, LoginUpdateDto, LoginQueryDto, LoginItemDto>
    {
        IMe Me { get; }

        /// <summary>
        /// Verifies the email link request for an user.
        /// </summary>
        /// <param name="code">code to be verified</param>
        Task<bool> VerifyEmailLink(string code);
      }

    /// <summary>
    /// A login can be switched on or off and exposes its notifications, users, orgs and audits.
    /// </summary>
    public interface ILoginInstance : IEntityInstance<LoginDataDto, LoginUpdateDto>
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

        INotification Notifications { get; }

        IUser Users { get;  }

        IOrg Orgs { get; }

        IAudit Audits { get; }
    }
}
