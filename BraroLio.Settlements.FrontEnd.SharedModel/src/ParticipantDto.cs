/*
 * Carries only a participant code, which may be null.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class ParticipantDto
    {
        public string? ParticipantCode { get; set; }
    }
}
