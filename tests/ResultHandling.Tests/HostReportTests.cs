/*
 * Checks the value lists HostReport builds for the host from a collection of film points. The
 * report has one named entry each for the wafer, the point columns and their statistics. Each
 * entry holds a list of texts or a number, and Entries, Texts and Number read them back by name.
 * The point values follow a simple pattern, so the expected means and standard deviations can be
 * worked out by hand. The layout differs by machine series, and the pad report regroups points
 * before computing statistics.
 */
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.Linq;
using TALTALOR.Common.Base;
using TALTALOR.Common.ResultHandling;
using TALTALOR.RecipeManager.RecipeRepository;
using TALTALOR.RecipeManager.RecipeRepository.Stress;
using Xunit;

namespace ResultHandling.Tests
{
    public class HostReportTests : TestSupport
    {
        private static readonly List<string> ThicknessNames = new List<string> { "T1" };

        public HostReportTests()
        {
            SetVariables(("WaferID", "W01"), ("LotID", "LOT1"));
        }

        private static HostReport NewHostReport(params string[] sequences)
        {
            // Point n, counting from 1, gets X = n, MSE = 0.5·n, GOF 0.9 and thickness 100 + 10·(n
            // − 1). ThicknessValues gives the same thicknesses as column T1.
            var points = sequences.Select((x, i) => (CxTestResult)FilmPoint(x, i + 1, 0.5 * (i + 1), 0.9, 100 + 10 * i)).ToList();
            return new HostReport(new CxTestResultCollection(points));
        }

        private static List<List<double>> ThicknessValues(int count)
        {
            return new List<List<double>> { Enumerable.Range(0, count).Select(i => 100.0 + 10 * i).ToList() };
        }

        [Fact]
        public void ToReport_ForCL_ListsValuesWithTheirStatistics()
        {
            // CL puts each statistic in its own named entry after its column, as the name order
            // asserted below shows.
            var report = NewHostReport("1—1", "2—1", "3—1").ToReport(ThicknessNames, ThicknessValues(3), MachineSeries.CL);

            var names = report.Value.Cast<LValue>().Select(x => ((AValue)x.Value[0]).Value).ToList();
            Assert.Equal(new[] { "WaferID", "LotID", "TotalPoint", "Sequence", "X", "Max(X)", "MIN(X)", "Mean(X)", "Range(X)", "StdD(X)", "%StdD(X)", "%NonU(X)", "Y" },
                names.Take(13));
            var entries = Entries(report);
            Assert.Equal(new[] { "W01" }, Texts(entries["WaferID"]));
            Assert.Equal(3, Number(entries["TotalPoint"]));
            // Host sequences use a plain hyphen where the points use a long dash.
            Assert.Equal(new[] { "1-1", "2-1", "3-1" }, Texts(entries["Sequence"]));
            // X is 1, 2, 3, so the mean is 2 and the sample standard deviation is sqrt((1 + 0 + 1)
            // / 2) = 1. T1 values 100, 110, 120 give 110 and 10. MSE values 0.5, 1, 1.5 give a
            // standard deviation of 0.5.
            Assert.Equal(2, Number(entries["Mean(X)"]));
            Assert.Equal(1, Number(entries["StdD(X)"]), 9);
            Assert.Equal(new[] { "100", "110", "120" }, Texts(entries["T1"]));
            Assert.Equal(110, Number(entries["Mean(T1)"]));
            Assert.Equal(10, Number(entries["StdD(T1)"]), 9);
            Assert.Equal(0.5, Number(entries["StdD(MSE)"]), 9);
        }

        [Fact]
        public void ToReport_ForLONGEN_AppendsUnitAndStatistics()
        {
            var entries = Entries(NewHostReport("1—1", "2—1", "3—1").ToReport(ThicknessNames, ThicknessValues(3), MachineSeries.LONGEN));

            // LONGEN appends to each column's own list instead. After the values come the unit and
            // the name, then max 120, min 100 and mean 110, and the range 20 comes last.
            Assert.Equal(new[] { "100", "110", "120", "Angstrom", "T1", "120", "100", "110", "0", "0", "0", "20" }, Texts(entries["T1"]));
            Assert.Equal(new[] { "0.5", "1", "1.5", "Unitless", "MSE", "1.5", "0.5", "1", "0", "0", "0", "1" }, Texts(entries["MSE"]));
            // This layout has no separate statistics entries.
            Assert.False(entries.ContainsKey("Max(X)"));
        }

        [Fact]
        public void ToReportBJ_TORVETRA_GivesOneEntryPerPad()
        {
            // Two cells of two pads: a pad's points are not next to each other.
            var points = new[] { "1—1—1", "1—2—1", "2—1—1", "2—2—1" }.Select((x, i) => (CxTestResult)FilmPoint(x, i + 1, 0.5, 0.9, 100 + 10 * i)).ToList();
            foreach (var point in points)
            {
                // K1@500 is 0 on every point: listed without statistics, and the coefficients after it still reported.
                point.NParametersDic["1"] = new Dictionary<string, double> { { "N1@500", 1.46 }, { "N1@600", 1.45 } };
                point.KParametersDic["1"] = new Dictionary<string, double> { { "K1@500", 0 }, { "K1@600", 0.001 } };
            }

            var entries = Entries(new HostReport(new CxTestResultCollection(points))
                .ToReportBJ_TORVETRA(ThicknessNames, ThicknessValues(4), MachineSeries.CL, MeasureType.Thickness));

            Assert.Equal(new[] { "Thickness" }, Texts(entries["MeasureType"]));
            var pad1 = Entries(entries["PAD1"]);
            var pad2 = Entries(entries["PAD2"]);
            // Points are grouped by the second field of the sequence, so 1—1—1 and 2—1—1 form PAD1
            // even though they are not next to each other.
            Assert.Equal(new[] { "1-1-1", "2-1-1" }, Texts(pad1["Sequence"]));
            Assert.Equal(new[] { "1-2-1", "2-2-1" }, Texts(pad2["Sequence"]));
            // PAD2 holds points 2 and 4: thickness 110 and 130 give mean 120, and X values 2 and 4
            // give mean 3.
            Assert.Equal(new[] { "110", "130" }, Texts(pad2["T1"]));
            Assert.Equal(120, Number(pad2["Mean(T1)"]));
            Assert.Equal(3, Number(pad2["Mean(X)"]));
            Assert.Equal(new[] { "0", "0" }, Texts(pad2["K1@500"]));
            Assert.False(pad2.ContainsKey("Max(K1@500)"));
            Assert.Equal(new[] { "1.45", "1.45" }, Texts(pad2["N1@600"]));
            Assert.Equal(0.001, Number(pad2["Mean(K1@600)"]), 9);
        }

        [Fact]
        public void ToBowReport_ListsPointsWithTheirStatistics()
        {
            // Bow 10 and 30 give max 30 and mean 20. The host report's own collection is empty
            // here and plays no part.
            var points = new List<BowResult> { new BowResult { Seq = "1", Bow = 10 }, new BowResult { Seq = "2", Bow = 30 } };

            var entries = Entries(NewHostReport().ToBowReport(points, MachineSeries.CL));

            Assert.Equal(2, Number(entries["TotalPoint"]));
            Assert.Equal(30, Number(entries["Max(Bow)"]));
            Assert.Equal(20, Number(entries["Mean(Bow)"]));
        }

        [Fact]
        public void ToStressReport_ListsPointsWithTheirStatistics()
        {
            // GlobalStress −40 and −20 give max −20 and mean −30.
            var points = new List<StressResult> { new StressResult { Seq = "1", GlobalStress = -40 }, new StressResult { Seq = "2", GlobalStress = -20 } };

            var entries = Entries(NewHostReport().ToStressReport(points, MachineSeries.CL));

            Assert.Equal(2, Number(entries["TotalPoint"]));
            Assert.Equal(-20, Number(entries["Max(GlobalStress)"]));
            Assert.Equal(-30, Number(entries["Mean(GlobalStress)"]));
        }
    }
}
