/*
 * Drives IResultInterface the way the measuring code does. ReadResultConfiguration first reads the
 * wafer layout. Values are then saved one data type at a time, and the send and save calls publish
 * what has been gathered. The tests read the published values back from the equipment variables in
 * Global.DVMap and from the CSV in the FilmResult folder. Together they cover the path from a
 * saved value to the host, the UI variables and the file.
 */
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALTALOR.Common.Base;
using TALTALOR.Common.ResultHandling;
using Xunit;
using DataType = TALTALOR.Common.ResultHandling.IResultInterface.DataType;

namespace ResultHandling.Tests
{
    public class ResultInterfaceTests : TestSupport
    {
        public ResultInterfaceTests()
        {
            // The four report variables start at null, so each assertion sees only what this
            // test's own calls wrote.
            SetVariables(("WaferID", "W01"), ("LotID", "LOT1"), ("SinglePointResult", null), ("TotalResult", null),
                ("SinglePointReport", null), ("TotalReport", null));
        }

        private static CxTestResultCollection TotalResult(IResultInterface results)
        {
            // Publishes the total result into the TotalResult variable and parses it back into a
            // collection.
            results.SendTotalReportToUI();
            return CxTestResultCollection.GetResultCollection((LValue)Global.DVMap["TotalResult"].Value);
        }

        private static void SavePoint(IResultInterface results, double x, double thickness)
        {
            results.SavaDataByType(DataType.WaferCordX, x);
            results.SavaDataByType(DataType.WaferCordY, -x);
            results.SavaDataByType(DataType.MSE, x / 10);
            results.SavaDataByType(DataType.GOF, 0.95);
            results.SavaDataByType(DataType.Layer, 1);
            // Thickness is saved last. In these tests each Thickness save adds one point, as the
            // sequence count in the first test shows.
            results.SavaDataByType(DataType.Thickness, new Dictionary<int, double> { { 0, thickness } });
        }

        [Theory]
        [InlineData("Unpatterned_Mapping", "1—1,1—2,2—1,2—2")]
        [InlineData("Patterned_Mapping", "1—1—1,1—1—2,1—2—1,1—2—2,2—1—1,2—1—2,2—2—1,2—2—2")]
        public void ReadResultConfiguration_GivesEachPointItsSequence(string processMode, string sequences)
        {
            // With 2 cells, 2 points and 2 repeats, Unpatterned gives 2·2 = 4 sequences of two
            // fields and Patterned gives 2·2·2 = 8 of three fields.
            Configure("ECS.WS.Result.ProcessMode=" + processMode, "ECS.WS.Result.CellCount=2",
                "ECS.WS.Result.PointCount=2", "ECS.WS.Result.RepeatTimes=2");
            var results = new IResultInterface();
            results.ReadResultConfiguration();

            // One point past the wafer's points has no sequence.
            var expected = sequences.Split(',').Append(null).ToList();
            for (int i = 0; i < expected.Count; i++)
                results.SavaDataByType(DataType.Thickness, new Dictionary<int, double> { { 0, 100.0 } });

            Assert.Equal(expected, TotalResult(results).Select(x => x.Sequence));
        }

        [Fact]
        public void SavaDataByType_StoresOnlyValuesOfTheDataTypesType()
        {
            var results = new IResultInterface();
            results.ReadResultConfiguration();

            // WaferCordX takes a double, so the int 5 is dropped and 2.5 is kept.
            results.SavaDataByType(DataType.WaferCordX, 5);
            results.SavaDataByType(DataType.WaferCordX, 2.5);
            results.SavaDataByType(DataType.Thickness, new Dictionary<int, double> { { 0, 100.0 } });

            Assert.Equal(2.5, TotalResult(results).Single().MeanX);
        }

        [Fact]
        public void OneWafer_IsSavedToCsv_AndSentToUIAndHost()
        {
            Configure("ECS.WS.Result.PointCount=3");
            // Clears files from earlier runs so that Single finds exactly one CSV.
            if (Directory.Exists(Global.FilmResultDirectory))
                Directory.Delete(Global.FilmResultDirectory, true);
            var results = new IResultInterface();
            results.ReadResultConfiguration();

            SavePoint(results, 1, 1000);
            SavePoint(results, 2, 1100);
            // These are sent after the second point, so they carry point 2—1 alone.
            results.SendSinglePointReportToUI();
            results.SendSinglePointReportToHost();
            SavePoint(results, 3, 1300);

            results.SaveTotalReportToCSV();
            var csv = File.ReadAllLines(Directory.GetFiles(Global.FilmResultDirectory, "*.csv").Single());
            // csv[1] carries the wafer and lot after two leading fields, and csv[2] the start and
            // end times at fields 5 and 7.
            var wafer = csv[1].Split(',');
            Assert.Equal(new[] { "WaferID:", "W01", "LotID:", "LOT1" }, wafer.Skip(2).Take(4));
            var times = csv[2].Split(',');
            DateTime start = DateTime.Parse(times[5]), end = DateTime.Parse(times[7]);
            Assert.True(start <= end);
            Assert.Equal(new[] { DateTime.Today, DateTime.Today }, new[] { start.Date, end.Date });
            var header = csv[4].Split(',').ToList();
            // csv[4] is the header, the three points follow it, and csv[8] is the blank line
            // before the statistics.
            var rows = csv.Skip(5).Take(3).Select(x => x.Split(',')).ToList();
            Assert.Equal(new[] { "1—1", "2—1", "3—1" }, rows.Select(x => x[0]));
            Assert.Equal(new[] { "1", "2", "3" }, rows.Select(x => x[header.IndexOf("X(mm)")]));
            Assert.Equal(new[] { "1000", "1100", "1300" }, rows.Select(x => x[header.IndexOf("Thickness1(Å)")]));
            Assert.Equal("", csv[8]);

            var total = TotalResult(results);
            Assert.Equal(new[] { "1—1", "2—1", "3—1" }, total.Select(x => x.Sequence));
            Assert.Equal(new object[] { 1000.0, 1100.0, 1300.0 }, total.Select(x => x.AdditionalParameters["Thickness1(Å)"]));

            results.SendTotalReportToHost();
            var totalReport = Entries((LValue)Global.DVMap["TotalReport"].Value);
            Assert.Equal(3, Number(totalReport["TotalPoint"]));
            // (1000 + 1100 + 1300) / 3 = 1133.33.
            Assert.Equal(1133.33333, Number(totalReport["Mean(T1)"]), 4);

            // The single-point calls made after the second point carry that point only.
            var singlePoint = (LValue)Global.DVMap["SinglePointResult"].Value;
            var single = CxTestResult.GetCxTestResult((LValue)singlePoint.Value[0], (LValue)singlePoint.Value[1]);
            Assert.Equal("2—1", single.Sequence);
            Assert.Equal(1100.0, single.AdditionalParameters["Thickness1(Å)"]);
            var singleReport = Entries((LValue)Global.DVMap["SinglePointReport"].Value);
            Assert.Equal(1, Number(singleReport["TotalPoint"]));
            Assert.Equal(new[] { "1100" }, Texts(singleReport["T1"]));
        }
    }
}
