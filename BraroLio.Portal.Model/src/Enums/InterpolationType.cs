/*
 * Interpolation modes 0 to 3; None is 0 and so the default.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum InterpolationType
    {
        None = 0,
        Estimated,
        Linear,
        Zero,
    }
}
