/*
 * Remittance states from Draft (10) to Cancelled (999); no member is 0.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eRemittanceStatus
{
    Draft = 10,
    Committed  = 15,
    ReadyToSend = 50,
    Sending = 60,
    Sent = 70,
    Ack = 80,
    Nack = 85,
    Error = 990,
    Cancelled = 999
}
