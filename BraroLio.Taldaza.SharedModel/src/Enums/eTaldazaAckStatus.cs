/*
 * Acknowledgement states numbered in thousands; none is 0, so the default is unnamed.
 */
namespace BraroLio.Taldaza.SharedModel.Enums
{
    public enum eTaldazaAckStatus
    {
        New = 1001,
        Sending = 2001,
        Sent = 3001,
        Error = 9999
    }
}
