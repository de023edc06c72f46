/*
 * Checks how test results move between Cimetrix value lists and objects.
 * CxTestResult.GetCxTestResult reads a name list and a value list that pair up by position.
 * CxFilmTestResult adds numbered thickness layers. CxTestResultCollection nests each point as a
 * pair of lists. Several tests go both ways: they build a result or collection, turn it into
 * values and read those values back, so a change to either direction shows up here. Others pin the
 * display rules: the configured GOF decimals and the five-decimal fallback for doubles that have
 * no display format.
 */
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.Linq;
using TALTALOR.Common.ResultHandling;
using Xunit;

namespace ResultHandling.Tests
{
    public class CxTestResultTests : TestSupport
    {
        [Fact]
        public void GetCxTestResult_SetsKnownNames_KeepsUnknownOnes_AndGivesThemBack()
        {
            // Names and values pair by position. Focus matches no property, so it goes to
            // AdditionalParameters and keeps its int value 3.
            var result = CxTestResult.GetCxTestResult(
                CxList(new object[] { "Sequence", "MeanX", "MSE", "RecipeName", "Focus" }),
                CxList(new object[] { "2—1", 12.5, 0.75, "RCP1", 3 }));

            Assert.Equal("2—1", result.Sequence);
            Assert.Equal(12.5, result.MeanX);
            Assert.Equal(0.75, result.MSE);
            Assert.Equal("RCP1", result.RecipeName);
            Assert.Equal(3, result.AdditionalParameters["Focus"]);

            // The two lists given back stay parallel, so a name's index finds its value in the
            // other list. Their order itself is not pinned.
            var names = result.GetCxParameterNames().Value.Select(x => (string)x.GetValue()).ToList();
            var values = result.GetCxParameterValues().Value.Select(x => x.GetValue()).ToList();
            Assert.Equal(12.5, values[names.IndexOf("MeanX")]);
            Assert.Equal("RCP1", values[names.IndexOf("RecipeName")]);
            Assert.Equal(3, values[names.IndexOf("Focus")]);
        }

        [Fact]
        public void GetCxTestResult_WithUnequalNameAndValueCounts_Throws()
        {
            // Two names against one value throws; the call does not pair as many as it can.
            Assert.Throws<InvalidOperationException>(() =>
                CxTestResult.GetCxTestResult(CxList(new object[] { "MeanX", "MSE" }), CxList(new object[] { 1.0 })));
        }

        [Fact]
        public void GOFPercentage_TruncatesToTheConfiguredDecimals()
        {
            // Three decimals are cut, not rounded: 0.98765 gives 0.987, where rounding would give
            // 0.988.
            Configure("ECS.WS.ReserveDecimalValue.NGOF=3");

            var result = new CxTestResult { GOF = 0.98765 };

            Assert.Equal(0.987, result.GOFPercentage);
        }

        [Fact]
        public void GetCxValueAsFormattedStringDictionary_UsesDisplayFormat_OrFiveDecimalsForUnknownDoubles()
        {
            // Z has a four-decimal display format, so 1.5 becomes 1.5000. Focus has none and falls
            // back to five decimals, which are rounded: 2.1234567 becomes 2.12346.
            var formatted = new CxTestResult().GetCxValueAsFormattedStringDictionary(
                CxList(new object[] { "Z", "Focus" }), CxList(new object[] { 1.5, 2.1234567 }));

            Assert.Equal("1.5000", formatted["Z"]);
            Assert.Equal("2.12346", formatted["Focus"]);
        }

        [Fact]
        public void FilmGetCxTestResult_SetsThicknessAndLayerCount()
        {
            // The thickness arguments 1000 and 250 become layers 0 and 1, named Thickness1(Å) and
            // Thickness2(Å). Names count layers from 1; the Thickness keys count from 0.
            var result = FilmPoint("1—1", 1, 0.5, 0.9, 1000, 250);

            Assert.Equal(1000, result.Thickness[0]);
            Assert.Equal(250, result.Thickness[1]);
            Assert.Equal(2, result.LayerCount);
            Assert.Equal(1000.0, result.AdditionalParameters["Thickness1(Å)"]);
            Assert.Equal(250.0, result.AdditionalParameters["Thickness2(Å)"]);
        }

        [Fact]
        public void FilmCopies_KeepThicknessAndMeasuredParameters()
        {
            var film = new CxFilmTestResult { Sequence = "1—1", GOF = 0.9 };
            film.SetThickness(0, 1000);
            film.SetThickness(1, 250);
            film.AdditionalParameters["Focus"] = 3;
            film.NParametersDic["1"] = new Dictionary<string, double> { { "N1@500", 1.46 } };
            film.KParametersDic["1"] = new Dictionary<string, double> { { "K1@500", 0.001 } };

            // The cast selects the constructor that takes a base result, and the film's thickness
            // must still come across.
            var copy = new CxFilmTestResult((CxTestResult)film);
            var deepCopy = film.DeepCopy();
            // Changing the original after copying shows the deep copy has dictionaries of its own,
            // since it keeps 1.46.
            film.NParametersDic["1"]["N1@500"] = 2;

            Assert.Equal(new[] { 1000.0, 250.0 }, copy.Thickness.Values.Take(2));
            Assert.Equal(new[] { 1000.0, 250.0 }, deepCopy.Thickness.Values.Take(2));
            Assert.Equal(2, deepCopy.LayerCount);
            Assert.Equal(3, deepCopy.AdditionalParameters["Focus"]);
            Assert.Equal(1.46, deepCopy.NParametersDic["1"]["N1@500"]);
            Assert.Equal(0.001, deepCopy.KParametersDic["1"]["K1@500"]);
        }

        [Fact]
        public void FilmGetCxTestResult_WithThicknessNameWithoutLayerNumber_Throws()
        {
            // A Thickness name must carry a layer number; ThicknessA(Å) throws rather than being
            // stored as an extra parameter.
            Assert.Throws<InvalidOperationException>(() =>
                CxFilmTestResult.GetCxTestResult(CxList(new object[] { "ThicknessA(Å)" }), CxList(new object[] { 1.0 })));
        }

        [Fact]
        public void Collection_GetCxValue_IsReadBackByGetResultCollection()
        {
            var collection = new CxTestResultCollection(new List<CxTestResult> { FilmPoint("1—1", 1, 0.5, 0.9, 100), FilmPoint("2—1", 2, 0.6, 0.8, 200) });

            // Each point goes out as its name and value lists and comes back in the same order
            // with the same values.
            var readBack = CxTestResultCollection.GetResultCollection(collection.GetCxValue());

            Assert.Equal(new[] { "1—1", "2—1" }, readBack.Select(x => x.Sequence));
            Assert.Equal(new double?[] { 1, 2 }, readBack.Select(x => x.MeanX));
            Assert.Equal(new object[] { 100.0, 200.0 }, readBack.Select(x => x.AdditionalParameters["Thickness1(Å)"]));
        }

        [Fact]
        public void Collection_GetResultCollection_RejectsAnItemThatIsNotTwoLists()
        {
            // notAList holds a string where a point should be. oneList holds a point that is a
            // single list rather than a name list plus a value list. Both must throw.
            var notAList = new LValue(new[] { new AValue("MeanX") });
            var oneList = new LValue(new[] { new LValue(new[] { new LValue(new[] { new AValue("MeanX") }) }) });

            Assert.Throws<InvalidOperationException>(() => CxTestResultCollection.GetResultCollection(notAList));
            Assert.Throws<InvalidOperationException>(() => CxTestResultCollection.GetResultCollection(oneList));
        }

        [Fact]
        public void Collection_GetTestReportParameterNames_LeavesOutGOFDisplayPercentage()
        {
            var collection = new CxTestResultCollection(new List<CxTestResult> { FilmPoint("1—1", 1, 0.5, 0.9, 100) });

            // GOFDisplayPercentage is one of the result's names but is left out of the report
            // names, while the thickness names stay in.
            Assert.Contains("GOFDisplayPercentage", collection.GetAllParameterNames());
            Assert.DoesNotContain("GOFDisplayPercentage", collection.GetTestReportParameterNames());
            Assert.Contains("Thickness1(Å)", collection.GetTestReportParameterNames());
        }
    }
}
