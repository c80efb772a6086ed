/*
 * Tests the game's Random helpers (ranged floats and doubles, unit floats and booleans) and
 * MathUtil's Wrap and Between.
 */
using Ixrero;
using Xunit;

namespace Tests.Ixrero
{
    public class MathTests
    {
        [Fact]
        public void RandomStaysInItsRanges()
        {
            // There is no System import, so Random here is the Ixrero type.
            var random = new Random();
            bool sawTrue = false, sawFalse = false;
            for (int i = 0; i < 200; ++i)
            {
                Assert.InRange(random.NextFloat(-2, 3), -2, 3);
                Assert.InRange(random.NextDouble(5, 6), 5, 6);
                Assert.InRange(random.NextFloat(), 0, 1);
                if (random.NextBool()) sawTrue = true; else sawFalse = true;
            }
            // Two hundred draws should turn up both boolean outcomes.
            Assert.True(sawTrue && sawFalse);
        }

        [Fact]
        public void WrapAndBetween()
        {
            // Wrap keeps values inside the range with 10 excluded: 11 becomes 1 and -1 becomes 9.
            Assert.Equal(1, MathUtil.Wrap(11, 0, 10));
            Assert.Equal(9, MathUtil.Wrap(-1, 0, 10));
            Assert.Equal(5, MathUtil.Wrap(5, 0, 10));
            // Between includes its upper bound.
            Assert.True(MathUtil.Between(10, 0, 10));
            Assert.False(MathUtil.Between(10.5f, 0, 10));
        }
    }
}
