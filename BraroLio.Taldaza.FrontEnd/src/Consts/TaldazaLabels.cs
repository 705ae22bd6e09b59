/*
 * Holds fixed label strings for participant, Taldaza, MDP and billed values as compile-time
 * constants.
 */
namespace BraroLio.Taldaza.FrontEnd.Consts
{
    public static class TaldazaLabels
    {
        public const string ParticipantLabel = "Participant";
        public const string TaldazaLabel = "Taldaza";
        public const string MdpLabel = "MDP";
        public const string BilledLabel = "Billed";
    }
}
