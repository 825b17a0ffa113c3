/*
 * Calls helpers directly, without starting the game: the sequence extensions, the string-array
 * network reader and writer, and PlayerScore's change event.
 */
using System;
using System.Collections.Generic;
using CubeBall.Game;
using CubeBall.Tools;
using Unity;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class PublicCallTests
    {
        [Fact]
        public void ForEachRunsInOrderAndMinByKeepsTheFirstOfTiesAndRefusesAnEmptySequence()
        {
            var seen = new List<int>();
            new[] { 3, 1, 2 }.ForEach(seen.Add);
            Assert.Equal(new[] { 3, 1, 2 }, seen);

            // MinBy compares the second character. b1 and c1 tie at 1, and the first of them, b1,
            // is returned.
            Assert.Equal("b", new[] { "a3", "b1", "c1" }.MinBy(s => s[1])[..1]);
            // A reversed comparer makes the largest key win, so a3 is returned.
            Assert.Equal("a3", new[] { "a3", "b1" }.MinBy(s => s[1], Comparer<char>.Create((x, y) => y.CompareTo(x))));
            Assert.Throws<InvalidOperationException>(() => new string[0].MinBy(s => s.Length));
        }

        [Fact]
        public void AStringArrayRoundTripsAndNullReadsBackEmpty()
        {
            var writer = new NetworkWriter();
            GeneratedNetworkCode._WriteArrayString_None(writer, new[] { "Player 1", "AI\n(easy)", "" });
            // A null array is written so that it reads back as an empty array.
            GeneratedNetworkCode._WriteArrayString_None(writer, null);
            var reader = new NetworkReader(writer.ToArray());
            Assert.Equal(new[] { "Player 1", "AI\n(easy)", "" }, GeneratedNetworkCode._ReadArrayString_None(reader));
            Assert.Empty(GeneratedNetworkCode._ReadArrayString_None(reader));
        }

        [Fact]
        public void PointsChangedReportsPointsMissedAndTouchedOnEachChange()
        {
            var score = new PlayerScore();
            var reports = new List<(int, int, int)>();
            score.PointsChanged += (points, missed, touched) => reports.Add((points, missed, touched));
            // Each of the three changes raises PointsChanged with all three current totals.
            score.Touched++;
            score.Missed++;
            score.Points = 4;
            Assert.Equal(new[] { (0, 0, 1), (0, 1, 1), (4, 1, 1) }, reports);
        }
    }
}
