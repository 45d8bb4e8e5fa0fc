/*
 * Only option enums: the axes as combinable flags, where XY is both, and the interpolator type.
 */
namespace Dorretix
{
    public class PositionInterpolator
    {
        [System.Flags]
        public enum AxisFlags
        {
            X = 1,
            Y = 2,
            XY = X | Y
        }

        public enum InterpolatorType
        {
            Smoothed
        }
    }
}
