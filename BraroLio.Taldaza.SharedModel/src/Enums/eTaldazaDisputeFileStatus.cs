/*
 * Dispute file states in steps of 100, with Error at 999; none is 0.
 */
namespace BraroLio.Taldaza.SharedModel.Enums ;

public enum eTaldazaDisputeFileStatus
{
    New = 101,
    Processing = 201,
    Sending = 301,
    Sent = 401,
    Error = 999,
}
