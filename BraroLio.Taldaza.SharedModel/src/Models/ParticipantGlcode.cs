/*
 * Maps a participant code and network name to an integer account code.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class ParticipantGlcode
{
    public int ParticipantAccountCodeId { get; set; }
    public string? ParticipantCode { get; set; }
    public string? NetworkName { get; set; }
    public int AccountCode { get; set; }
}
