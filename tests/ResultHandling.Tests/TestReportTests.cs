/*
 * Checks the CSV text TestReport writes and reads back. NewReport builds a failed film report of
 * two points with fixed start and end times. That lets the header lines, the elapsed seconds and
 * the statistics rows be compared as exact text. ToCsv is then varied by adding a point without
 * film fields or by setting the customer. TryParseCsvString is tested on ToCsv's own output and on
 * a value it cannot convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALTALOR.Common.ResultHandling;
using TALTALOR.RecipeManager.RecipeRepository;
using Xunit;

namespace ResultHandling.Tests
{
    public class TestReportTests : TestSupport
    {
        private static TestReport NewReport()
        {
            var report = new TestReport
            {
                RecipeName = "RCP1",
                Status = ResultStatus.Failed,
                RecipeType = RecipeType.Film,
                WaferID = "W01",
                WaveLength = new List<double>(),
                N = new List<double>(),
                K = new List<double>(),
                ResultCollection = new CxTestResultCollection(new List<CxTestResult>
                {
                    FilmPoint("1—1", 1, 0.5, 0.91, 1000, 250),
                    FilmPoint("2—1", 3, 0.7, 0.93, 1100, 260)
                })
            };
            // 08:30:00 to 08:31:30 gives the 90 s of TimeElapsed in the third line.
            report.SetStartDateTime(new DateTime(2026, 12, 11, 8, 30, 0));
            report.SetEndDateTime(new DateTime(2026, 12, 11, 8, 31, 30));
            return report;
        }

        [Fact]
        public void ToCsv_WritesHeaderLinesResultRowsAndStatistics()
        {
            var lines = NewReport().ToCsv().Split(Environment.NewLine);

            // Company, wafer diameter and lot stay empty because the report sets none of them.
            Assert.StartsWith("Company:,,WaferDiameter:,,RcpName:,RCP1,Status:,Failed", lines[0]);
            Assert.Equal("Type:,Film,WaferID:,W01,LotID:,,Sigma (Å):,", lines[1]);
            Assert.StartsWith("Date:,2026-12-11,TimeElapsed (s):,90,Start:,2026-12-11 08:30:00", lines[2]);
            Assert.StartsWith("TestPoint:", lines[3]);
            Assert.StartsWith("Seq,X(mm),Y(mm),R(mm),Z(mm),Fls-Z,Recipe type,Recipe,NGOF,MSE,Layer,", lines[4]);
            // X values 1 and 3 follow the sequence at the start of each row.
            Assert.StartsWith("1—1,1,11,", lines[5]);
            Assert.StartsWith("2—1,3,13,", lines[6]);
            Assert.Equal("", lines[7]);

            // The statistics rows leave out the Seq column: their first value is X(mm)'s.
            var labels = lines.Skip(8).Take(7).Select(x => x.Split(',')[0]);
            var xColumn = lines.Skip(8).Take(7).Select(x => double.Parse(x.Split(',')[1])).ToList();
            Assert.Equal(new[] { "MAX", "MIN", "AVERAGE", "Standard Deviation", "Range", "Uniformity", "%Std" }, labels);
            // X is 1 and 3: max 3, min 1, mean 2, sample standard deviation sqrt((1 + 1) / 1) =
            // sqrt 2, range 2, uniformity 2 / (2·2) = 0.5 and %Std sqrt 2 / 2.
            Assert.Equal(new[] { 3, 1, 2, Math.Sqrt(2), 2, 0.5, Math.Sqrt(2) / 2 }, xColumn, new DoubleComparer());
        }

        [Fact]
        public void ToCsv_ResultWithoutAdditionalParameters_KeepsItsValuesUnderTheirColumns()
        {
            var report = NewReport();
            // A plain CxTestResult has no thickness and no extra parameters, yet its row must
            // still have one field per header column.
            report.ResultCollection.Add(new CxTestResult { Sequence = "3—1", Intensity = 7 });

            var lines = report.ToCsv().Split(Environment.NewLine);

            var header = lines[4].Split(',');
            var row = lines[7].Split(',');
            Assert.Equal(header.Length, row.Length);
            Assert.Equal("7", row[Array.IndexOf(header, "Intensity")]);
        }

        [Fact]
        public void ToCsv_ForKMSyvotix_AddsMaxLayer()
        {
            Configure("System.Customer=KM_SYVOTIX");

            var lines = NewReport().ToCsv().Split(Environment.NewLine);

            // The customer setting adds an empty Max Layer field to the second line.
            Assert.Equal("Type:,Film,WaferID:,W01,LotID:,,Sigma (Å):,,Max Layer:,", lines[1]);
        }

        [Fact]
        public void TryParseCsvString_ReadsBackWhatToCsvWrites()
        {
            var report = NewReport();
            report.WaveLength = new List<double> { 500, 600 };
            report.N = new List<double> { 1.46, 1.45 };
            report.K = new List<double> { 0, 0.001 };

            // Wavelengths, N and K are filled in so the parse must read the optical constants back
            // too.
            Assert.True(TestReport.TryParseCsvString(report.ToCsv(), out var parsed));

            Assert.Equal("RCP1", parsed.RecipeName);
            Assert.Equal(ResultStatus.Failed, parsed.Status);
            Assert.Equal(report.Start, parsed.Start);
            Assert.Equal(report.End, parsed.End);
            Assert.Equal(new[] { 500.0, 600.0 }, parsed.WaveLength);
            Assert.Equal(new[] { 1.46, 1.45 }, parsed.N);
            Assert.Equal(new[] { 0, 0.001 }, parsed.K);
            Assert.Equal(2, parsed.ResultCollection.Count);
            // Film rows come back as CxFilmTestResult with thickness layers 0 and 1 restored.
            var films = parsed.ResultCollection.Cast<CxFilmTestResult>().ToList();
            Assert.Equal(new[] { "1—1", "2—1" }, films.Select(x => x.Sequence));
            Assert.Equal(new[] { 1000.0, 1100.0 }, films.Select(x => x.Thickness[0]));
            Assert.Equal(new[] { 250.0, 260.0 }, films.Select(x => x.Thickness[1]));
        }

        [Fact]
        public void TryParseCsvString_WithValueThatCannotBeConverted_ReturnsFalse()
        {
            // An unknown Status makes the parse fail and leaves the out value null.
            Assert.False(TestReport.TryParseCsvString("Status:,Unknown" + Environment.NewLine, out var parsed));
            Assert.Null(parsed);
        }

        private class DoubleComparer : IEqualityComparer<double>
        {
            /// <summary>
            /// Values within 1e-9 count as equal, which covers the rounding in sqrt 2.
            /// </summary>
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;

            /// <summary>
            /// All values share one hash, so the tolerance check in Equals alone decides equality.
            /// </summary>
            public int GetHashCode(double obj) => 0;
        }
    }
}
