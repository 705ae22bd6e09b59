/*
 * Envelope pairing an organisation and an acknowledgement with a transaction type and an untyped
 * payload object that callers must cast.
 */
using System;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Response;

public class TaldazaTransaction
{
    public int OrgId { get; set; }
    public Acknowledgement Ack { get; set; }
    public Enums.eTaldazaTransactionType Type { get; set; }
    public object? Transaction { get; set; }
}
