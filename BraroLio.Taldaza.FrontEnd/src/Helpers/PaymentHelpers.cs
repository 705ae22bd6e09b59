/*
 * Builds payment references from the organisation, the local timestamp and a GUID fragment.
 */
using System;

namespace BraroLio.Taldaza.FrontEnd.Helpers;

public class PaymentHelpers
{
    public static string GeneratePaymentReference(string org)
    {
        DateTime timestamp = DateTime.Now;
        Guid guid = Guid.NewGuid();

        // The [..13] slice keeps eight hex digits, a dash and four more.
        return $"taldaza-pay-{org}-{timestamp:yyyyMMddHHmmss}-{guid.ToString()[..13]}";
    }

}
