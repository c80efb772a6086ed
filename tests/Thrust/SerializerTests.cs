/*
 * Round-trips values through the Serialize and Deserialize extensions on BinaryWriter and
 * BinaryReader over a memory stream, and checks how ThrustsHighscore orders scores.
 */
using System;
using System.IO;
using Ixrero.Serialization;
using Thrust.Source;
using Xunit;

namespace Tests.Thrust
{
    public class SerializerTests
    {
        private static T RoundTrip<T>(T value)
        {
            var stream = new MemoryStream();
            new BinaryWriter(stream).Serialize(value);
            // Without rewinding, the reader would start at the end of the written data.
            stream.Position = 0;
            return new BinaryReader(stream).Deserialize<T>();
        }

        [Fact]
        public void TheGeneratedSerializersAreFoundAndRoundTrip()
        {
            var when = new DateTime(2009, 6, 1, 12, 30, 0);
            var score = RoundTrip(new ThrustsHighscore(42.5f) { Name = "Ann", When = when, IsLocal = true });
            Assert.Equal(42.5f, score.Score);
            Assert.Equal("Ann", score.Name);
            Assert.Equal(when, score.When);
            // IsLocal is not kept: it is written as true and read back as false.
            Assert.False(score.IsLocal);

            Assert.Null(RoundTrip<string>(null));
            Assert.Equal("", RoundTrip(""));
            Assert.Equal(-1.25f, RoundTrip(-1.25f));
            Assert.Equal(when, RoundTrip(when));
        }

        [Fact]
        public void ATypeWithNoSerializerThrows()
        {
            var e = Assert.ThrowsAny<Exception>(() => RoundTrip(1.5m));
            // Uses the inner exception when there is one, so the match holds whether or not the
            // failure is wrapped.
            Assert.Equal("No binary serializer found for the type 'Decimal'", (e.InnerException ?? e).Message);
        }

        [Fact]
        public void ShorterTimesAreBetterThenOlderOnes()
        {
            var older = new ThrustsHighscore(10) { When = new DateTime(2009, 1, 1) };
            var newer = new ThrustsHighscore(10) { When = new DateTime(2009, 2, 1) };
            // A positive result ranks the first score higher: 9 beats 10, and with equal times the
            // older date wins.
            Assert.True(new ThrustsHighscore(9).CompareTo(older) > 0);
            Assert.True(older.CompareTo(newer) > 0);
            Assert.Equal(0, older.CompareTo(older));
        }
    }
}
