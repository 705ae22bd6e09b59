/*
 * Decides whether two amounts are close enough, using an absolute floor, an absolute ceiling and a
 * percentage between them.
 */
namespace BraroLio.Settlements.Model
{
    public record Threshold(decimal MinValue, decimal Percentage, decimal MaxValue)
    {
        public decimal MinValue { get; init; } = MinValue;
        public decimal Percentage { get; init; } = Percentage;
        public decimal MaxValue { get; init; } = MaxValue;
        /// <summary>
        /// Equal values pass. For values of opposite sign the whole gap is measured against zero,
        /// making it 100%. Otherwise the absolute gap fails at MaxValue or above, passes under
        /// MinValue, and else must be within Percentage of the larger value. For example,
        /// Threshold(10, 5, 1000) with 190 and 200 gives 5% and passes.
        /// </summary>
        public bool IsWithinThreshold(decimal v1, decimal v2)
        {
            if (v1 == v2) return true;
            bool isPositive1 = v1 >= 0;
            bool isPositive2 = v2 >= 0;
            v1 = Math.Abs(v1);
            v2 = Math.Abs(v2);
            if (isPositive1 != isPositive2)
            {
                v1 += v2;
                v2 = 0;
            }
            if (v1 < v2 && v2 != 0)
            {
                decimal diff = v2 - v1;
                if (diff >= MaxValue) return false;
                if (diff < MinValue) return true;
                return 100 * diff / v2 <= Percentage;
            }
            if (v2 < v1 && v1 != 0)
            {
                decimal diff = v1 - v2;
                if (diff >= MaxValue) return false;
                if (diff < MinValue) return true;
                return 100 * diff / v1 <= Percentage;
            }
            return true;
        }
    }

}
