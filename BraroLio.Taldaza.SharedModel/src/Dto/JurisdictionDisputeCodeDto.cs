/*
 * Turns a mapping between an Alsalio dispute code and a Taldaza dispute code into a flat pair of
 * ids and codes, taking the jurisdiction from the Taldaza side.
 */
using BraroLio.Taldaza.SharedModel.Exceptions;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class JurisdictionDisputeCodeDto
{
    public Enums.eTaldazaJurisdictionCode JurisdictionId { get; set; }

    public string AlsalioDisputeCode { get; set; } = string.Empty;

    public string JurisdictionDisputeCode { get; set; } = string.Empty;


    public int AlsalioDisputeCodeId { get; set; }

    public int TaldazaDisputeCodeId { get; set; }


    public static explicit operator JurisdictionDisputeCodeDto(Models.DisputeCodeJurisdictionMapping v)
    {
        // The Taldaza code is the only source of the jurisdiction, so without it the cast throws
        // BraroLioTaldazaInvalidOperation instead of returning a half-filled object.
        var jurisdictionId =
        (v.TaldazaDisputeCode ?? throw new BraroLioTaldazaInvalidOperation(
            "Failed to cast 'DisputeCodeJurisdictionMapping' to 'JurisdictionDisputeCodeDto' as the jurisdiction is missing "))
        .JurisdictionId;
        return new JurisdictionDisputeCodeDto
        {
            JurisdictionId = (Enums.eTaldazaJurisdictionCode)jurisdictionId,

            AlsalioDisputeCodeId = v.AlsalioDisputeCodeId,
            TaldazaDisputeCodeId = v.TaldazaDisputeCodeId,

            AlsalioDisputeCode = v.AlsalioDisputeCode?.Code ?? string.Empty,
            JurisdictionDisputeCode = v.TaldazaDisputeCode?.Code ?? string.Empty
        };
    }
}
