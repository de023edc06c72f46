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
            var report = NewHostReport("1—1", "2—1", "3—1").ToReport(ThicknessNames, ThicknessValues(3), MachineSeries.CL);

            var names = report.Value.Cast<LValue>().Select(x => ((AValue)x.Value[0]).Value).ToList();
            Assert.Equal(new[] { "WaferID", "LotID", "TotalPoint", "Sequence", "X", "Max(X)", "MIN(X)", "Mean(X)", "Range(X)", "StdD(X)", "%StdD(X)", "%NonU(X)", "Y" },
                names.Take(13));
            var entries = Entries(report);
            Assert.Equal(new[] { "W01" }, Texts(entries["WaferID"]));
            Assert.Equal(3, Number(entries["TotalPoint"]));
            Assert.Equal(new[] { "1-1", "2-1", "3-1" }, Texts(entries["Sequence"]));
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

            Assert.Equal(new[] { "100", "110", "120", "Angstrom", "T1", "120", "100", "110", "0", "0", "0", "20" }, Texts(entries["T1"]));
            Assert.Equal(new[] { "0.5", "1", "1.5", "Unitless", "MSE", "1.5", "0.5", "1", "0", "0", "0", "1" }, Texts(entries["MSE"]));
            Assert.False(entries.ContainsKey("Max(X)"));
        }

        [Fact]
        public void ToReportBJ_TORVETRA_GivesOneEntryPerPad()
        {
            var entries = Entries(NewHostReport("1—1—1", "1—1—2", "1—2—1", "1—2—2")
                .ToReportBJ_TORVETRA(ThicknessNames, ThicknessValues(4), MachineSeries.CL, MeasureType.Thickness));

            Assert.Equal(new[] { "Thickness" }, Texts(entries["MeasureType"]));
            var pad1 = Entries(entries["PAD1"]);
            var pad2 = Entries(entries["PAD2"]);
            Assert.Equal(new[] { "1-1-1", "1-1-2" }, Texts(pad1["Sequence"]));
            Assert.Equal(new[] { "1-2-1", "1-2-2" }, Texts(pad2["Sequence"]));
            Assert.Equal(new[] { "120", "130" }, Texts(pad2["T1"]));
            Assert.Equal(125, Number(pad2["Mean(T1)"]));
            Assert.Equal(3.5, Number(pad2["Mean(X)"]));
        }

        [Fact]
        public void ToBowReport_ListsPointsWithTheirStatistics()
        {
            var points = new List<BowResult> { new BowResult { Seq = "1", Bow = 10 }, new BowResult { Seq = "2", Bow = 30 } };

            var entries = Entries(NewHostReport().ToBowReport(points, MachineSeries.CL));

            Assert.Equal(2, Number(entries["TotalPoint"]));
            Assert.Equal(30, Number(entries["Max(Bow)"]));
            Assert.Equal(20, Number(entries["Mean(Bow)"]));
        }

        [Fact]
        public void ToStressReport_ListsPointsWithTheirStatistics()
        {
            var points = new List<StressResult> { new StressResult { Seq = "1", GlobalStress = -40 }, new StressResult { Seq = "2", GlobalStress = -20 } };

            var entries = Entries(NewHostReport().ToStressReport(points, MachineSeries.CL));

            Assert.Equal(2, Number(entries["TotalPoint"]));
            Assert.Equal(-20, Number(entries["Max(GlobalStress)"]));
            Assert.Equal(-30, Number(entries["Mean(GlobalStress)"]));
        }
    }
}
