/*
 * Record types whose values equal the numeric code in each member name, so casting a parsed code
 * such as 911 gives _911_Dispute_Detail; a code with no member still casts, but to an unnamed
 * value.
 */
namespace BraroLio.Taldaza.SharedModel.Enums
{
    public enum eTaldazaRecordType
    {
        _010_Invoice_Header = 10,
        _011_Invoice_Footer = 11,

        _020_Invoice_Summary = 20,
        _021_Invoice_Detail_Record = 21,

        _100_TALDAZA_Charge = 100,
        _200_Event_Charge = 200,
        _400_GSL_Charge = 400,
        _541_Mdp_Charge = 541,
        _600_Service_Charge = 600,

        /// <summary>
        /// Header, detail and footer codes come in triples, such as 800, 810 and 820 for
        /// remittances and 910 to 912 for disputes.
        /// </summary>
        _800_Remittance_Header = 800,
        _810_Remittance_Detail = 810,
        _820_Remittance_Footer = 820,

        _900_Interest_Charge = 900,

        _910_Dispute_Header = 910,
        _911_Dispute_Detail = 911,
        _912_Dispute_Footer = 912,

        _913_Dispute_Status_Change_Header = 913,
        _914_Dispute_Status_Change_Detail = 914,
        _915_Dispute_Status_Change_Footer = 915,

        _920_Remittance_Header_VIC_SA = 920,
        _921_Remittance_Detail_VIC_SA = 921,
        _922_Remittance_Footer_VIC_SA = 922,

        _930_Outstanding_Invoice_Header = 930,
        _931_Outstanding_Invoice_Detail = 931,
        _932_Outstanding_Invoice_Footer = 932,

        _940_Credit_Balance = 940,
        _941_Credit_Balance_Invoice_Detail = 941,
        _942_Credit_Balance_Invoice_Footer = 942,
        /// <summary>
        /// At 99999, Other lies outside every numbered group.
        /// </summary>
        Other = 99999,
    }
}
