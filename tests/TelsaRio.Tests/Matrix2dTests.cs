/*
 * Checks that a pure translation leaves a transformed angle unchanged, to four decimal places.
 */
using Bratazo.Common.Math2d;
using Xunit;

namespace TelsaRio.Tests
{
    public class Matrix2dTests
    {
        [Fact]
        public void TranslationLeavesAnAngleAsItIs()
        {
            var worldToImage = Matrix2d.Translation(new Vector2d(100, -40));

            Assert.Equal(0.5f, worldToImage.TransformAngle(0.5f), 4);
        }
    }
}
