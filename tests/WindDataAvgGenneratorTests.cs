/*
 * Tests WindDataAvgGennerator, which collects profiles with Add and returns one averaged point per
 * height from Generate. They show how directions are averaged, which samples count, and how the
 * first profile fixes the number of heights. ClearToCaculating empties the collection, and
 * ToPointWindData maps raw heights onto points.
 */
using System;
using Wind.Data;
using WindRemoter;
using Xunit;

namespace WindRemoter.Tests
{
    public class WindDataAvgGenneratorTests
    {
        /// <summary>
        /// A profile as the device sends it: height, speed, direction, vertical flow and SNR for
        /// each height.
        /// </summary>
        private static WindDataBin Bin(params float[] data)
        {
            return new WindDataBin { AcquiredTime = DateTime.Now, Data = data };
        }

        /// <summary>
        /// Distance in degrees from north on either side, for directions from 0 to 360: 359.9 and
        /// 0.1 both give 0.1, so a mean that wraps to just under 360 still passes.
        /// </summary>
        private static double AngleFromNorth(double direction)
        {
            return Math.Min(direction, 360 - direction);
        }

        [Fact]
        public void Generate_AveragesDirectionsAsVectors()
        {
            var gennerator = new WindDataAvgGennerator();
            var at = new DateTime(2026, 12, 1, 8, 0, 0);
            gennerator.Add(Bin(100, 10, 350, 1, 20, 200, 5, 0, 0.5f, 10));
            gennerator.Add(Bin(100, 10, 10, 3, 30, 200, 5, 180, 1.5f, 12));

            // At height 100, the winds of 10 from 350° and from 10° have east parts of minus and
            // plus 10·sin 10°, which cancel. Their north parts are 10·cos 10°, so the mean is
            // about 9.848 from north. Vertical flow gives (1+3)/2 = 2 and SNR gives (20+30)/2 =
            // 25. At height 200, the winds of 5 from 0° and from 180° sum to zero.
            var avg = gennerator.Generate(at);

            Assert.Equal(2, avg.Length);
            Assert.Equal(100f, avg[0].Height);
            Assert.Equal(at, avg[0].AcquiredAt);
            Assert.True(AngleFromNorth(avg[0].WindDirection) < 1e-3);
            Assert.Equal(10 * Math.Cos(10 * Math.PI / 180), avg[0].WindSpeed, 3);
            Assert.Equal(2f, avg[0].VerticalWindSpeed);
            Assert.Equal(25f, avg[0].WindSNR);
            // Opposite winds cancel.
            Assert.Equal(0, avg[1].WindSpeed, 3);
        }

        [Fact]
        public void Generate_CountsOnlyValidSamplesOfEachBin()
        {
            var gennerator = new WindDataAvgGennerator();
            gennerator.Add(Bin(100, float.NaN, 0, 9, 9, 200, float.NaN, 0, 9, 9));
            gennerator.Add(Bin(100, 4, 90, 1, 20, 200, float.NaN, 0, 9, 9));

            // At height 100, the first bin's NaN speed drops its whole sample, so the 9s in it are
            // not averaged in. At height 200 no bin has a valid sample, and every field comes out
            // NaN.
            var avg = gennerator.Generate(DateTime.Now);

            Assert.Equal(4f, avg[0].WindSpeed, 3);
            Assert.Equal(90f, avg[0].WindDirection, 3);
            Assert.Equal(1f, avg[0].VerticalWindSpeed);
            Assert.Equal(20f, avg[0].WindSNR);
            Assert.True(float.IsNaN(avg[1].WindSpeed));
            Assert.True(float.IsNaN(avg[1].WindDirection));
            Assert.True(float.IsNaN(avg[1].VerticalWindSpeed));
            Assert.True(float.IsNaN(avg[1].WindSNR));
        }

        [Fact]
        public void Add_FirstProfileFixesTheSize()
        {
            var gennerator = new WindDataAvgGennerator();
            gennerator.Add(Bin(100, 2, 0, 0, 10, 200, 2, 0, 0, 10));
            gennerator.Add(Bin(100, 4, 0, 0, 10, 200, 4, 0, 0, 10, 300, 4, 0, 0, 10));
            gennerator.Add(Bin(100, 6, 0, 0, 10));

            // The first profile has two heights, so the third height of the second profile is
            // dropped. The single-height profile counts only at height 100, which gives (2+4+6)/3
            // = 4 there and (2+4)/2 = 3 at height 200.
            var avg = gennerator.Generate(DateTime.Now);

            Assert.Equal(2, avg.Length);
            Assert.Equal(4f, avg[0].WindSpeed, 3);
            Assert.Equal(3f, avg[1].WindSpeed, 3);
        }

        [Fact]
        public void Generate_WithNothingAdded_GivesNull()
        {
            var gennerator = new WindDataAvgGennerator();
            Assert.Null(gennerator.Generate(DateTime.Now));

            gennerator.Add(Bin(100, 2, 0, 0, 10));
            // After clearing, Generate acts as if nothing had been added.
            gennerator.ClearToCaculating();
            Assert.Null(gennerator.Generate(DateTime.Now));
        }

        [Fact]
        public void ToPointWindData_TakesRangeAsHeight()
        {
            var raw = new[] { new WindRawData { Range = 60, WindSpeed = 7, WindDirection = 270, VerticalAirFlow = -0.5f, WindSNR = 18 } };

            var points = raw.ToPointWindData();

            Assert.Single(points);
            Assert.Equal(60f, points[0].Height);
            Assert.Equal(7f, points[0].WindSpeed);
            Assert.Equal(270f, points[0].WindDirection);
            Assert.Equal(-0.5f, points[0].VerticalWindSpeed);
            Assert.Equal(18f, points[0].WindSNR);
            // Range becomes Height and the other fields are copied unchanged; nothing sets
            // AcquiredAt.
            Assert.Equal(default(DateTime), points[0].AcquiredAt);
        }
    }
}
