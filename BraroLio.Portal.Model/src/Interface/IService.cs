namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Top-level service: core and current-user access, plus invitation handling by org and token.
    /// </summary>
    public interface IService
    {
        ICore Core { get; }
        
        IMe Me { get; }
        
        IOrg Org { get; }

        /// <summary>
        /// Accepting an invitation returns the user created or linked by it.
        /// </summary>
        Task<UserDataDto> AcceptInvite(string org, string token);

        Task RejectInvite(string org, string token);
        
        /// <summary>
        /// Returns the invitation when the token is valid for the org.
        /// </summary>
        Task<InvitationDataDto> IsValidInvite(string org, string token);
        
        /// <summary>
        /// Returns null when the code is not valid.
        /// </summary>
        Task<ValidationInvitationCodeDto?> IsValidInviteCode(string org, string token);

        /// <summary>
        /// Sends the sms.
        /// </summary>
        /// <param name="toMobileNumber">To mobile number. if - (replaced with space) is in the string it removed by method before send </param>
        /// <param name="content">The content of the SMS - default is a standard message</param>
        /// <param name="orgCode">Default is for the current user</param>
        /// <returns>Task.</returns>
        Task<bool> SendSMS(string toMobileNumber, string content = "", string orgCode = "");
    }
}
