/*
 * Result of checking an invitation code: Success gives a valid result with an empty message, and
 * Failed gives an invalid one carrying the message.
 */
namespace BraroLio.Portal.Model.Interface;

public class ValidationInvitationCodeDto
{
    public bool Valid { get; set; }

    public string ErrorMessage { get; set; } = string.Empty;

    public static ValidationInvitationCodeDto Success() => new ValidationInvitationCodeDto() { Valid = true };
    public static ValidationInvitationCodeDto Failed(string errorMessage) => new ValidationInvitationCodeDto() { Valid = false, ErrorMessage = errorMessage };
}
