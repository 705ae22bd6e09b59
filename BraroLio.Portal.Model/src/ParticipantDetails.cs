/*
 * Provides a static, hard-coded table that maps participant Id codes to display details: an image
 * file name, a web address and a Faults text. Many Ids share one image, address and Faults value,
 * so the table works as a many-to-one lookup from code to what is shown for that code. Missing
 * details are stored as empty strings, never null, so consumers test for empty rather than for
 * null. The table is a public mutable static field, so every caller reads the same list instance
 * and sees any change made to it.
 */
namespace BraroLio.Portal.Model;

/// <summary>
/// Instances are plain data holders with settable properties; only the static participantData list
/// below fills them.
/// </summary>
public class ParticipantDetails
{
    /// <summary>
    /// Code used to find an entry; nothing in this class indexes the list or checks Ids for
    /// uniqueness, so a lookup scans the list and takes whichever match its query picks.
    /// </summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// A bare file name with no folder. Extensions differ between entries (png, jpeg, jpg, svg,
    /// jfif), so code that builds a path or picks a content type from this value cannot assume one
    /// format. It is empty for one entry.
    /// </summary>
    public string FileName { get; set; } = string.Empty;

    /// <summary>
    /// Absolute https addresses, some ending with a slash and some without, so callers that append
    /// paths handle both forms. One entry leaves it empty.
    /// </summary>
    public string Web { get; set; } = string.Empty;

    /// <summary>
    /// Free text kept exactly as written, spaces included, or an empty string when an entry has
    /// none; the shown data never sets it to null.
    /// </summary>
    public string Faults { get; set; } = string.Empty;

    /// <summary>
    /// Built once during the type's static initialisation and exposed as a field, not a read-only
    /// property, so adding, removing or editing entries changes the table for every user in the
    /// process. It is not fully sorted by Id, so a binary search would miss entries; a linear scan
    /// is needed.
    /// </summary>
    public static List<ParticipantDetails> participantData = new()
    {
        new ParticipantDetails()
        {
            // This value set is repeated on each Id that shares it rather than referenced once, so
            // changing one provider's details means editing every row that carries them.
            Id = "ACTEWM", FileName = "ACTEWP.png", Web = "https://www.evoenergy.com.au", Faults = "13 10 93"
        },
        new ParticipantDetails()
        {
            Id = "ACTEWMP", FileName = "ACTEWP.png", Web = "https://www.evoenergy.com.au", Faults = "13 10 93"
        },
        new ParticipantDetails()
        {
            Id = "ACTEWP", FileName = "ACTEWP.png", Web = "https://www.evoenergy.com.au", Faults = "13 10 93"
        },
        new ParticipantDetails()
            {Id = "ACTIVMC", FileName = "ACTIVMC.png", Web = "https://www.activestream.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "ACTIVMDP", FileName = "ACTIVMC.png", Web = "https://www.activestream.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "ACTIVMP", FileName = "ACTIVMC.png", Web = "https://www.activestream.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "ACUMEMDP", FileName = "ACUMEMDP.png", Web = "https://acumenmetering.com.au", Faults = ""},
        new ParticipantDetails()
            {Id = "ACUMENMC", FileName = "ACUMEMDP.png", Web = "https://acumenmetering.com.au", Faults = ""},
        new ParticipantDetails()
            {Id = "ACUMENMP", FileName = "ACUMEMDP.png", Web = "https://acumenmetering.com.au", Faults = ""},
        new ParticipantDetails()
        {
            Id = "AURORAD", FileName = "TASNetworks.jpeg", Web = "https://www.tasnetworks.com.au/", Faults = "132 004"
        },
        new ParticipantDetails()
        {
            Id = "AURORAP", FileName = "TASNetworks.jpeg", Web = "https://www.tasnetworks.com.au/", Faults = "132 004"
        },
        new ParticipantDetails()
        {
            Id = "CITIPP", FileName = "CITIPP.png", Web = "https://www.powercor.com.au", Faults = "13 12 80"
        },
        new ParticipantDetails()
        {
            Id = "CNRGYMDP", FileName = "CNRGYP.png", Web = "https://www.essentialenergy.com.au", Faults = "13 20 80"
        },
        new ParticipantDetails()
            {Id = "CNRGYP", FileName = "CNRGYP.png", Web = "https://www.essentialenergy.com.au", Faults = "13 20 80"},
        new ParticipantDetails()
        {
            Id = "CNRGYMPB", FileName = "CNRGYP.png", Web = "https://www.essentialenergy.com.au", Faults = "13 20 80"
        },
        new ParticipantDetails()
        {
            Id = "CNTURION", FileName = "CNTURION.png", Web = "https://www.metropolis.net.au", Faults = ""
        },
        new ParticipantDetails()
        {
            Id = "CPNETMDP", FileName = "CPNETMDP.png", Web = "https://www.powercor.com.au", Faults = ""
        },
        new ParticipantDetails()
        {
            Id = "EASTERN", FileName = "EASTERN.png", Web = "https://www.ausnetservices.com.au",
            Faults = "13 17 99"
        },
        new ParticipantDetails()
            {Id = "EAXENM", FileName = "EAXENM.png", Web = "https://www.energyaction.com.au", Faults = ""},
        new ParticipantDetails()
        {
            Id = "ENDEAVOUR", FileName = "ENDEAVOUR.png", Web = "https://www.endeavourenergy.com.au",
            Faults = "13 10 03"
        },
        new ParticipantDetails()
            {Id = "ENERGEX", FileName = "ENERGEXP.jpg", Web = "https://www.energex.com.au", Faults = "13 62 62"},
        new ParticipantDetails()
            {Id = "ENERGEXM", FileName = "ENERGEXP.jpg", Web = "https://www.energex.com.au", Faults = "13 62 62"},
        new ParticipantDetails()
            {Id = "ENERGEXP", FileName = "ENERGEXP.jpg", Web = "https://www.energex.com.au", Faults = "13 62 62"},
        new ParticipantDetails()
            {Id = "EGXLTDMP", FileName = "ENERGEXP.jpg", Web = "https://www.energex.com.au", Faults = "13 62 62"},
        new ParticipantDetails()
        {
            Id = "ENERGYAP", FileName = "ENERGYAP.png", Web = "https://www.ausgrid.com.au", Faults = "13 13 88"
        },
        new ParticipantDetails()
            {Id = "ENMENM", FileName = "ENMENM.png", Web = "https://www.mardenenergy.com.au", Faults = ""},
        new ParticipantDetails()
            {Id = "ERGONETP", FileName = "ERGONETP.png", Web = "https://www.ergon.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "ERGONMP", FileName = "ERGONETP.png", Web = "https://www.ergon.com.au/", Faults = ""},
        new ParticipantDetails()
        {
            Id = "ETSAMDP", FileName = "UMPLP.png", Web = "https://www.sapowernetworks.com.au",
            Faults = "13 13 66"
        },
        new ParticipantDetails()
        {
            Id = "ETSAMDP", FileName = "UMPLP.png", Web = "https://www.sapowernetworks.com.au",
            Faults = "13 13 66"
        },
        new ParticipantDetails()
        {
            Id = "ETSAPMP", FileName = "UMPLP.png", Web = "https://www.sapowernetworks.com.au",
            Faults = "13 13 66"
        },
        new ParticipantDetails()
        {
            Id = "INTEGM", FileName = "ENDEAVOUR.png", Web = "https://www.endeavourenergy.com.au",
            Faults = "13 10 03"
        },
        new ParticipantDetails()
        {
            Id = "INTEGMP", FileName = "ENDEAVOUR.png", Web = "https://www.endeavourenergy.com.au",
            Faults = "13 10 03"
        },
        new ParticipantDetails()
        {
            Id = "INTEGP", FileName = "ENDEAVOUR.png", Web = "https://www.endeavourenergy.com.au",
            Faults = "13 10 03"
        },
        new ParticipantDetails()
        {
            Id = "JENMDP", FileName = "SOLARISP.png", Web = "https://www.jemena.com.au", Faults = "13 16 26"
        },
        new ParticipantDetails()
        {
            Id = "MDYMC", FileName = "MeteringDynamics.png", Web = "https://www.meteringdynamics.com.au/",
            Faults = ""
        },
        new ParticipantDetails()
        {
            Id = "MDYMDP", FileName = "MeteringDynamics.png", Web = "https://www.meteringdynamics.com.au/",
            Faults = ""
        },
        new ParticipantDetails()
        {
            Id = "MDYMP", FileName = "MeteringDynamics.png", Web = "https://www.meteringdynamics.com.au/",
            Faults = ""
        },
        new ParticipantDetails()
            {Id = "METROMC", FileName = "METROMC.png", Web = "https://www.metropolis.net.au", Faults = ""},
        new ParticipantDetails()
            {Id = "METROMP", FileName = "METROMC.png", Web = "https://www.metropolis.net.au", Faults = ""},
        new ParticipantDetails()
        {
            Id = "MYMC", FileName = "MYMC.png", Web = "https://plusES.com.au", Faults = ""
        },
        new ParticipantDetails {Id = "NRNSP", FileName = "", Web = "", Faults = ""},
        new ParticipantDetails()
        {
            Id = "ORIGINMC", FileName = "ORIGINMC.jpeg", Web = "https://www.originenergy.com.au/",
            Faults = ""
        },
        new ParticipantDetails()
        {
            Id = "POWCP", FileName = "POWCP.png", Web = "https://www.powercor.com.au", Faults = "13 24 12"
        },
        new ParticipantDetails()
        {
            Id = "POWERMDP", FileName = "POWCP.png", Web = "https://www.powercor.com.au", Faults = "13 24 12"
        },
        new ParticipantDetails()
        {
            Id = "POWERCMP", FileName = "POWCP.png", Web = "https://www.powercor.com.au", Faults = "13 24 12"
        },
        new ParticipantDetails()
        {
            Id = "SOLARISP", FileName = "SOLARISP.png", Web = "https://www.jemena.com.au", Faults = "13 16 26"
        },
        new ParticipantDetails()
        {
            Id = "SOLARMP", FileName = "SOLARISP.png", Web = "https://www.jemena.com.au", Faults = "13 16 26"
        },
        new ParticipantDetails()
        {
            Id = "SPANMDP", FileName = "EASTERN.png", Web = "https://www.ausnetservices.com.au",
            Faults = "13 17 99"
        },
        new ParticipantDetails()
        {
            Id = "DMSMP", FileName = "EASTERN.png", Web = "https://www.ausnetservices.com.au",
            Faults = "13 17 99"
        },
        new ParticipantDetails()
        {
            Id = "GPUPNMP", FileName = "EASTERN.png", Web = "https://www.ausnetservices.com.au",
            Faults = "13 17 99"
        },
        new ParticipantDetails()
            {Id = "TCAUSTM", FileName = "TCAUSTM.png", Web = "https://plusES.com.au", Faults = ""},
        new ParticipantDetails()
            {Id = "TCAMP", FileName = "TCAUSTM.png", Web = "https://plusES.com.au", Faults = ""},
        new ParticipantDetails()
        {
            Id = "UEDMDP", FileName = "UNITED.png", Web = "https://www.unitedenergy.com.au", Faults = "13 20 99"
        },
        new ParticipantDetails()
        {
            Id = "UMPLP", FileName = "UMPLP.png", Web = "https://www.sapowernetworks.com.au",
            Faults = "13 13 66"
        },
        new ParticipantDetails()
        {
            Id = "UNITED", FileName = "UNITED.png", Web = "https://www.unitedenergy.com.au", Faults = "13 20 99"
        },
        new ParticipantDetails()
        {
            Id = "UNITEDMP", FileName = "UNITED.png", Web = "https://www.unitedenergy.com.au",
            Faults = "13 20 99"
        },
        new ParticipantDetails()
            {Id = "WBAYM", FileName = "ERGONETP.png", Web = "https://www.ergon.com.au/", Faults = ""},
        // Missed participants
        new ParticipantDetails()
            {Id = "ACTIONMP", FileName = "ACTIONMP.png", Web = "https://actewagl.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "AURORAMP", FileName = "AURORAMP.jpg", Web = "https://www.tasnetworks.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "CITIPWMP", FileName = "CITIPWMP.png", Web = "https://www.citipower.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "EASTENMP", FileName = "EASTENMP.png", Web = "https://mondo.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "IHUBMPB", FileName = "IHUBMPB.png", Web = "https://www.intellihub.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "PLINKMP", FileName = "PLINKMP.png", Web = "https://www.powerlink.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "POWMETMP", FileName = "POWMETMP.svg", Web = "https://powermetric.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "SPTLSSMP", FileName = "SPTLSSMP.jpg", Web = "https://www.spotless.com/markets/power/", Faults = ""},
        new ParticipantDetails()
            {Id = "TRANSGMP", FileName = "TRANSGMP.jpg", Web = "https://www.transgrid.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "VECTORMP", FileName = "VECTORMP.jpg", Web = "https://vectormetering.com/", Faults = ""},
        new ParticipantDetails()
            {Id = "ENERGXMP", FileName = "ENERGXMP.jfif", Web = "https://www.energex.com.au/", Faults = ""},
        new ParticipantDetails()
            {Id = "NEMMCO", FileName = "NEMMCO.png", Web = "https://aemo.com.au/", Faults = ""},
    };
}
