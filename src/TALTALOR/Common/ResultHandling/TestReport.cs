/*
 * Writes a test run's report to comma-separated text, with header facts, one row per measurement
 * result and per-column statistics, and reads such text back into a report. ToCsv works through
 * reflection. Header values come from this class's properties via GetNameValueCsvSubStrings,
 * result rows from GetResultValueStrings and GetResultValueStringsInAdditional, and statistics
 * from GetResultHandlingOfValueList over the numeric form of each column. Field and column names
 * are DisplayAttribute names where present. TryParseCsvString maps them back through
 * GetDisplayNamePropertyNameDictionary and converts text with ConvertStringValue. SetStartDateTime
 * must run before SetEndDateTime, because the elapsed time is measured from Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALTALOR.Common.Base;
using TALTALOR.Common.FTP;
using TALTALOR.RecipeManager.RecipeRepository;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Cimetrix.Library;
using Cimetrix.CimControlFramework.Configuration;



namespace TALTALOR.Common.ResultHandling
{
    ////////////////////////////////////////////////////////////////////////////////////////////

    #region Class TestReport

    /// <summary>
    /// Class to hold the test report details.
    /// </summary>
    public class TestReport
    {
        /// <summary>
        /// CsvJoinSubStrings joins every written line with this separator, but TryParseCsvString
        /// splits on a literal comma, so the two must stay the same character.
        /// </summary>
        public const char CSVDELIMITER = ',';

        ///////////////////////////////////////////////////////////////////////////////////////

        #region Properties

        /// <summary>Top of the report.</summary>
        [Display(Name = "Company")]
        public string CompanyName { get; set; }

        /// <summary>Top of the report.</summary>
        public string WaferDiameter { get; set; }

        /// <summary>Name of the recipe.</summary>
        [Display(Name = "RcpName")]
        public string RecipeName { get; set; }

        /// <summary>Test result</summary>
        public ResultStatus Status { get; set; }

        /// <summary>Type of the recipe.</summary>
        [Display(Name = "Type")]
        public RecipeType RecipeType { get; set; }

        /// <summary>Wafer ID</summary>
        public string WaferID { get; set; }

        /// <summary>Lot ID</summary> 
        public string LotID { get; set; }

        /// <summary>Sigma % */</summary>
        [Display(Name = "Sigma (Å)")]
        public string Sigma { get; set; }
        /// <summary>Max layer</summary> 
        [Display(Name = "Max Layer")]
        public string MaxLayer { get; set; }

        /// <summary>Test start date and time.</summary>
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd HH:mm:ss}")]
        public DateTime Start { get; set; }

        /// <summary>Test start date.</summary>
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime Date { get; set; }
        /// <summary>
        /// Test end date and time.
        /// This value will be set when user call SetEndDateTime().
        /// If NOT set, calculated by adding TimeElapsedSeconds to Start.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd HH:mm:ss}")]
        public DateTime End { get; set; }

        /// <summary>Test elapsed time.</summary>
        [DisplayFormat(DataFormatString = "{0:0.000}")]
        [Display(Name = "TimeElapsed (s)")]
        public double TimeElapsedSeconds { get; set; }

        /// <summary>Test Point */</summary>
        [Display(Name = "TestPoint")]
        public string NumberOfTestPoints { get; set; }

        /// <summary>Success */</summary>
        [Display(Name = "Success")]
        public string NumberOfSucceededTestPoints { get; set; }

        /// <summary>Failure */</summary>
        [Display(Name = "Failed")]
        public string NumberOfFailedTestPoints { get; set; }

        /// <summary>Temperature */</summary>
        [Display(Name = "TemperatureChamber")]
        public double Temperature { get; set; }

        /// <summary>Ratio */</summary>
        public double Ratio
        {
            get
            {
                // Always 0.0. Having no setter, CanWrite is false, so TryParseCsvString reads the
                // "Ratio:" pair that ToCsv writes but never assigns it.
                return 0.0;
            }
        }

        /// <summary>Zero x */</summary>
        public double ZeroRz { get; set; }

        /// <summary> WaveLength */</summary>
        public List<double> WaveLength { get; set; }

        /// <summary>The n */</summary>
        public List<double> N { get; set; }

        /// <summary>The k</summary>
        public List<double> K { get; set; }

        /// <summary>The property list</summary>

        protected virtual List<string> PropertyList { get; set; }

        /// <summary>Result collection of the test.</summary>
        public CxTestResultCollection ResultCollection { get; set; }

        #endregion // Properties

        /// <summary>
        /// Set start date and time.  Start.Date will also be set from start.Date.
        /// </summary>
        /// <param name="start">Start date and time.</param>
        public void SetStartDateTime(DateTime start)
        {
            // Start keeps the full timestamp while Date drops the time of day. ToCsv writes both,
            // and TryParseCsvString later rebuilds Start from Date's day plus Start's clock time.
            Start = start;
            Date = start.Date;
        }

        /// <summary>
        /// Set end date and time.  TimeElapsed will be set from (end - Start).
        /// </summary>
        /// <param name="end">End date and time.</param>
        public void SetEndDateTime(DateTime end)
        {
            End = end;
            // Measured from the current Start, so SetStartDateTime has to run first; an end
            // earlier than Start gives a negative value, e.g. Start 10:00:05 and end 10:00:00 give
            // -5.
            TimeElapsedSeconds = (end - Start).TotalSeconds;
        }



        /// <summary>
        /// Result to CSV string.
        /// </summary>
        /// <returns>Result to CSV string.</returns>
        public string ToCsv()
        {
            // Output layout: four lines of "Name:,value" pairs, the column header line, one line
            // per result and then, after a blank line, seven statistics lines whose first cell is
            // the label.
            StringBuilder str = new StringBuilder();

            // Top of the report, compnay & recipe name
            List<string> listTopOfTheReport = GetNameValueCsvSubStrings(new[]
                {"CompanyName", "WaferDiameter", "RecipeName", "Status"});
            List<string> listTopOfTheReport2 = null;
            // The MaxLayer pair joins the second line only when the configuration's
            // System.Customer parameter equals the one value compared here; otherwise that line
            // ends at Sigma.
            if (ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.
                GetParameterValue<string>("System.Customer", "") == "KM_SYVOTIX")
            {
                listTopOfTheReport2 = GetNameValueCsvSubStrings(new[]
                    { "RecipeType", "WaferID", "LotID", "Sigma", "MaxLayer"});
            }
            else
            {
                listTopOfTheReport2 = GetNameValueCsvSubStrings(new[]
                    { "RecipeType", "WaferID", "LotID", "Sigma"});

            }

            // test date, time, and elapsed time.
            List<string> listTestTimeReport = GetNameValueCsvSubStrings(new[]
                {"Date", "TimeElapsedSeconds", "Start", "End"});

            // summary of the overall result.
            List<string> listSummaryReport = GetNameValueCsvSubStrings(new[]
                {"NumberOfTestPoints", "NumberOfSucceededTestPoints", "NumberOfFailedTestPoints","Ratio","ZeroRz"});

            // Add Wavelength value string to report
            for (int i = 0; i < WaveLength.Count; i++)
            {
                // Each wavelength index adds three pairs to the summary line, e.g. two wavelengths
                // give WaveLength:,w0,N:,n0,K:,k0,WaveLength:,w1,N:,n1,K:,k1. N and K are read at
                // the same index, so they need at least as many entries as WaveLength.
                // TryParseCsvString rebuilds the three lists by appending each repeated pair in
                // order.
                listSummaryReport.Add("WaveLength:");
                listSummaryReport.Add(WaveLength[i].ToString());

                listSummaryReport.Add("N:");
                listSummaryReport.Add(N[i].ToString());

                listSummaryReport.Add("K:");
                listSummaryReport.Add(K[i].ToString());
            }

            // The header lines are written only after the summary pairs are complete, so the
            // wavelength pairs land at the end of the fourth line.
            str.AppendLine(CsvJoinSubStrings(listTopOfTheReport));
            str.AppendLine(CsvJoinSubStrings(listTopOfTheReport2));
            str.AppendLine(CsvJoinSubStrings(listTestTimeReport));
            str.AppendLine(CsvJoinSubStrings(listSummaryReport));

            // predefined property names.
            var primaryResultList = new[] { "Sequence", "MeanX", "MeanY",
            "R", "Z", "ZFS", "RecipeType", "RecipeName", "GOFPercentage", "MSE" }.ToList();
            // LayerCount becomes a column only when at least one result is a CxFilmTestResult.
            // Plain results in the same collection then get an empty cell for it from
            // GetResultValueStrings.
            if ((ResultCollection != null) && ResultCollection.OfType<CxFilmTestResult>().Any())
            {
                primaryResultList.Add("LayerCount");
            }

            var secondaryResultList = new[]  { "Temperature", "FieldAlignment", "AlignmentScore",
            "Sigma", "Average", "Intensity", "PatternOrientation", "Message", "PixXDifference",
            "PixYDifference", "CordXDifference", "CordYDifference", "BeforeAutoFocusFS", "BeforeAutoFocusZ",
            "AfterAutoFocusFS", "AfterAutoFocusZ","X", "Y", "WSSystemCordX", "WSSystemCordY", "WSSystemCordRz",
            "WSSensorXBeforeFieldAlignment", "WSSensorYBeforeFieldAlignment", "WSSensorRzBeforeFieldAlignment",
            "WSSensorX", "WSSensorY", "WSSensorRz"}.ToList();

            // Not Predefined property names.
            var NotPredefinedPropertyList = ResultCollection?.GetTestReportParameterNames()
                ?? new List<string>();
            // Parameter names reported by the collection become extra columns between the primary
            // and secondary blocks, minus any name already in the fixed lists, so no value is
            // written twice.
            var additionalPropertyList = NotPredefinedPropertyList.Except(primaryResultList).Except(secondaryResultList).ToList();

            // ColumnDisplayNames.
            var primaryResultDisplayNameList = GetColumnDisplayNames(primaryResultList);
            // Header cells use display names for the fixed lists but the raw parameter names for
            // the extra block; Union also drops repeated header text, keeping the first
            // occurrence.
            var secondaryResultDisplayNameList = GetColumnDisplayNames(secondaryResultList);

            // Add column header strings.
            str.AppendLine(CsvJoinSubStrings(primaryResultDisplayNameList.Union(
                additionalPropertyList).Union(secondaryResultDisplayNameList)));

            // Fill in value strings.
            if (ResultCollection != null)
            {
                // Holds per-result copies of each row without its first cell; the rest of this
                // block turns them into columns of doubles for the statistics lines.
                List<List<string>> resultCollectionStringList = new List<List<string>>();

                List<List<string>> lResultCollectionStringList = new List<List<string>>();
                List<List<double>> resultCollectionDoubleList = new List<List<double>>();

                List<List<string>> statisticalValueString = new List<List<string>>();

                foreach (CxTestResult result in ResultCollection)
                {
                    // Each row is built in the same order as the header: primary properties, then
                    // extra parameters, then secondary properties.
                    var primaryStringValueList = GetResultValueStrings(primaryResultList, result);
                    var additionalStringValueList = GetResultValueStringsInAdditional(additionalPropertyList, result);
                    var secondaryStringValueList = GetResultValueStrings(secondaryResultList, result);

                    var allStringListValueList = primaryStringValueList
                        .Concat(additionalStringValueList)
                        .Concat(secondaryStringValueList)
                        .ToList();
                    // The copy, not the written row, loses its first cell (the Sequence value), so
                    // statistics start at the second column and each statistics label sits under
                    // the Sequence column. E.g. a row 1,10.5,-3.2 becomes 10.5,-3.2 for the column
                    // pass.
                    var allStringListValueListDeepCopy =
                        DeepCopy.DeepCopyObject(allStringListValueList);
                    if (allStringListValueListDeepCopy.Count() > 0)
                        allStringListValueListDeepCopy.RemoveAt(0);

                    resultCollectionStringList.Add(allStringListValueListDeepCopy);
                    // The complete row, Sequence included, is written at once; the statistics
                    // follow after the loop.
                    str.AppendLine(CsvJoinSubStrings(allStringListValueList));
                }
                try
                {
                    // Transposes rows into columns using the first row's length. An empty
                    // collection makes resultCollectionStringList[0] throw, which reaches the
                    // catch below and writes the labels without values.
                    for (int i = 0; i < resultCollectionStringList[0].Count; i++)
                    {
                        List<string> columnResult = new List<string>();
                        for (int j = 0; j < resultCollectionStringList.Count; j++)
                        {
                            columnResult.Add(resultCollectionStringList[j][i]);
                        }
                        lResultCollectionStringList.Add(columnResult);
                    }

                    foreach (var column in lResultCollectionStringList)
                    {
                        List<double> lColumn = new List<double>();

                        foreach (var oneGetColumn in column)
                        {
                            double lResult = 0;
                            // Cells that do not parse as a double, such as an empty cell, count as
                            // 0, so every column still yields statistics, computed with those
                            // zeros included.
                            if (Double.TryParse(oneGetColumn, out lResult))
                                lColumn.Add(lResult);
                            else
                            {
                                lColumn.Add(0);
                            }
                        }
                        resultCollectionDoubleList.Add(lColumn);
                    }

                    // Produces seven lists, each a label followed by one value per column. The
                    // blank line before them is where TryParseCsvString stops reading result rows.
                    statisticalValueString = GetResultHandlingOfValueList(resultCollectionDoubleList);
                    str.AppendLine("");
                    foreach (var ListString in statisticalValueString)
                    {
                        str.AppendLine(CsvJoinSubStrings(ListString));
                    }
                }
                catch (Exception)
                {
                    // Used when the column pass throws: the same seven labels are written with no
                    // values, so the text keeps its shape.
                    str.AppendLine("");
                    var MAXList = new List<string>() { "MAX" };
                    var MINList = new List<string>() { "MIN" };
                    var AVERAGEList = new List<string>() { "AVERAGE" };
                    var StdevList = new List<string>() { "Standard Deviation" };
                    var RangeList = new List<string>() { "Range" };
                    var UniformityList = new List<string>() { "Uniformity" };
                    var Std = new List<string>() { "%Std" };
                    str.AppendLine(CsvJoinSubStrings(MAXList));
                    str.AppendLine(CsvJoinSubStrings(MINList));
                    str.AppendLine(CsvJoinSubStrings(AVERAGEList));
                    str.AppendLine(CsvJoinSubStrings(StdevList));
                    str.AppendLine(CsvJoinSubStrings(RangeList));
                    str.AppendLine(CsvJoinSubStrings(UniformityList));
                    str.AppendLine(CsvJoinSubStrings(Std));

                }
            }

            return str.ToString();
        }

        public void ToFtpHost(string content, bool isRemote)
        {
            // Hands the finished CSV text and the isRemote flag to FTPReport and runs its
            // Executor.
            FTPReport ftpcontent = new FTPReport(content, isRemote);
            ftpcontent.Executor();
        }
        /// <summary>
        /// Get Result Result Value
        /// </summary>
        /// <param name="propertyNames"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private double GetResultValue(string propertyNames, CxTestResult result)
        {
            try
            {
                // Reads the named property of the result's runtime type. The unboxing cast
                // succeeds only when the value is boxed as a double; any other type throws into
                // the catch.
                var resultType = result.GetType();

                var property = resultType.GetProperty(propertyNames);
                var value = property.GetValue(result);
                return (double)value;

            }
            catch (Exception)
            {
                // For other types the value's text is parsed, e.g. an int 5 gives "5" and then
                // 5.0, while text that is not a number gives 0.
                var resultType = result.GetType();

                var property = resultType.GetProperty(propertyNames);
                var value = property.GetValue(result);
                try
                {
                    return Double.Parse(value.ToString());
                }
                catch
                {
                    return 0;

                }

            }
        }
        /// <summary>
        /// AVERAGE, MAX, MIN, STDEV, Range,Uniformity,STD %
        /// </summary>
        /// <param name="parameterList"></param>
        /// <returns></returns>
        private static List<List<string>> GetResultHandlingOfValueList(List<List<double>> parameterList)
        {
            // Builds seven lists, each starting with its label, then adds one entry per column in
            // column order; columns with no values are skipped.
            List<List<string>> statisticalValueString = new List<List<string>>();
            var MAXList = new List<string>() { "MAX" };
            var MINList = new List<string>() { "MIN" };
            var AVERAGEList = new List<string>() { "AVERAGE" };
            var StdevList = new List<string>() { "Standard Deviation" };
            var RangeList = new List<string>() { "Range" };
            var UniformityList = new List<string>() { "Uniformity" };
            var Std = new List<string>() { "%Std" };
            foreach (var column in parameterList)
            {
                if (column.Count < 1) { continue; }

                // Max, min, average, standard deviation and range are computed here first, e.g. a
                // column 2,4,6 gives max 6, min 2, average 4 and range 4, while uniformity and
                // stdPercent start at 0.
                double max = column.Max();
                double min = column.Min();

                double average = column.Average();
                double stDev = MathLib.CalculateStdDev(column);
                double range = max - min;
                double uniformity = 0;
                double stdPercent = 0;
                // All seven values are passed by reference, so MathLib.GetStatisticalResults can
                // replace any of them; the values added below are whatever remain after this call.
                MathLib.GetStatisticalResults(column, ref max, ref min, ref average,
                      ref stDev, ref range, ref uniformity, ref stdPercent);

                // Numbers are written with the current culture's ToString, while GetValueString
                // formats header dates with the invariant culture.
                MAXList.Add(max.ToString());
                MINList.Add(min.ToString());
                AVERAGEList.Add(average.ToString());
                StdevList.Add(stDev.ToString());
                RangeList.Add(range.ToString());
                UniformityList.Add(uniformity.ToString());
                Std.Add(stdPercent.ToString());
            }
            statisticalValueString.Add(MAXList);
            statisticalValueString.Add(MINList);
            statisticalValueString.Add(AVERAGEList);
            statisticalValueString.Add(StdevList);
            statisticalValueString.Add(RangeList);
            statisticalValueString.Add(UniformityList);
            statisticalValueString.Add(Std);


            return statisticalValueString;
        }


        /// <summary>
        /// Get construct a property dictionary with (Display Name, Property Name).
        /// </summary>
        /// <param name="type">Type to get the property list.</param>
        /// <returns>Dictionary (Display Name, Property Name).</returns>
        public static Dictionary<string, string> GetDisplayNamePropertyNameDictionary(Type type)
        {
            // Only public properties are examined. A property is kept only if it has a
            // DisplayAttribute Name and a setter, so read-only properties are left out.
            PropertyInfo[] propertyInfos = type.GetProperties();
            Dictionary<string, string> displayNamePropertyNameDic = new Dictionary<string, string>();
            foreach (var propertyInfo in propertyInfos)
            {
                var name = propertyInfo.Name;

                var displayName = propertyInfo.GetCustomAttribute<DisplayAttribute>()?.Name;
                if ((displayName != null) && propertyInfo.CanWrite)
                {
                    // If two properties share a display name, the later one overwrites the
                    // earlier. E.g. for TestReport "RcpName" maps to RecipeName and "TimeElapsed
                    // (s)" to TimeElapsedSeconds; callers look up properties without a Display
                    // name by their own name.
                    displayNamePropertyNameDic[displayName] = name;
                }
            }

            return displayNamePropertyNameDic;
        }



        /// <summary>
        /// Obtain the TestReport instance which contains the data in the input CSV string.
        /// </summary>
        /// <param name="csvString">The String which contains the CSV data to process.</param>
        /// <param name="result">Returned result with the parsed values.</param>
        /// <returns>TRUE if successfully able to process the CSV string, otherwise FALSE.</returns>
        public static bool TryParseCsvString(string csvString, out TestReport result)
        {
            // A fresh report is assigned before parsing so the out value is set on every path; any
            // exception replaces it with null.
            result = new TestReport();
             

            
            try
            {
                // Stays null while the name/value lines at the top are read. Once a line whose
                // first cell has no colon is seen, it gets a value, and every later line is parsed
                // as a result row.
                int? propertiesLineIndex = null;
                List<string> propertiesList = new List<string>();
                List<CxTestResult> testResults = new List<CxTestResult>();

                // Display name property dictionary for matching display name and property name.
                Dictionary<string, string> displayPropertyForTestReport =
                    GetDisplayNamePropertyNameDictionary(typeof(TestReport));
                // This map resolves column header cells to CxTestResult properties; header names
                // not in it are tried as property names directly.
                Dictionary<string, string> displayPropertyForCxResult =
                    GetDisplayNamePropertyNameDictionary(typeof(CxTestResult));

                using (StringReader sr = new StringReader(csvString))
                {
                    string line;
                    int index = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!propertiesLineIndex.HasValue)
                        {
                            var lineItems = line.Split(new[] {','});
                            // The top lines written by ToCsv start with a "Name:" cell, while the
                            // column header starts with a plain display name, which is how the two
                            // are told apart.
                            if (!lineItems.FirstOrDefault().Contains(":"))
                            {
                                // The title line for the Test Result
                                propertiesLineIndex = index;
                                propertiesList = line.Split(new[] {','}).ToList();
                            }
                            else
                            {
                                // An odd cell count leaves the last cell without a partner, and it
                                // is dropped. E.g. "Company:,X,RcpName:" has 3 cells, count is 1
                                // and newCount is (3-1)/2 = 1 pair.
                                var count = lineItems.Count() % 2; // "RC01,Recipe:"  4 / 2 = 2, "RC01,Recipe:,4,56" 5 % 2 = 1

                                var newCount = (lineItems.Count() - count) / 2;
                                for (int i = 0; i < newCount * 2; i += 2)
                                {
                                    var name = lineItems[i].Replace(":", "");
                                    var value = lineItems[i + 1];

                                    // Attempt to set the properties of the TestReport.
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        // Display names written by ToCsv map back to properties,
                                        // e.g. "Sigma (Å)" to Sigma, while names without a Display
                                        // attribute, such as "WaferID", are used as they are.
                                        // Pairs with an empty value leave the property at its
                                        // default.
                                        var propertyName = displayPropertyForTestReport.ContainsKey(name)
                                            ? displayPropertyForTestReport[name]
                                            : name;
                                        // A name that matches no TestReport property leaves
                                        // propertyInfo null; dereferencing it throws, so the whole
                                        // parse returns false.
                                        var propertyInfo = typeof(TestReport).GetProperty(propertyName);
                                        if (propertyInfo.PropertyType == typeof(List<double>))
                                        {
                                            // WaveLength, N and K come once a wavelength: add each value to its list.
                                            var list = (List<double>)propertyInfo.GetValue(result) ?? new List<double>();
                                            // double.Parse throws on a non-numeric wavelength, N
                                            // or K value, which also ends the parse with false.
                                            list.Add(double.Parse(value));
                                            propertyInfo.SetValue(result, list);
                                            continue;
                                        }
                                        // Every other property is converted by its declared type,
                                        // e.g. Date through its yyyy-MM-dd display format and
                                        // Status through the enum's converter. Read-only
                                        // properties such as Ratio are converted but not assigned.
                                        var convertedValue = ConvertStringValue(propertyName, typeof(TestReport), value);
                                        if (propertyInfo.CanWrite) propertyInfo.SetValue(result, convertedValue);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // We have values in the csv to add as CxTestResults, up to the blank line that ends them
                            if (string.IsNullOrEmpty(line)) break;
                            // Cells are matched to header names by position; a row with more cells
                            // than the header makes propertiesList[i] throw, and the parse fails.
                            var valuesList = line.Split(new[] {','}).ToList();
                            var testResult = new CxTestResult();
                            for (int i = 0; i < valuesList.Count; i++)
                            {
                                // Empty cells, such as the blank written for a missing property,
                                // leave that property at its default and add no parameter.
                                if (string.IsNullOrEmpty(valuesList[i])) continue;

                                // Obtain the name of the Property associated with the column name
                                var propName = propertiesList[i]; // headers
                                var propertyName = displayPropertyForCxResult.ContainsKey(propName)
                                    ? displayPropertyForCxResult[propName]
                                    : propName; // headers

                                // Attempt to find a standard property with that name
                                var propertyInfo = typeof(CxTestResult).GetProperty(propertyName);
                                // A header name that resolves to a CxTestResult property is set on
                                // the result; any other name is kept as an additional parameter
                                // below.
                                if (propertyInfo != null)
                                {
                                    // Found the standard property, so convert and set it
                                    var convertedValue = ConvertStringValue(propertyName, typeof(CxTestResult), valuesList[i]);
                                    if (propertyInfo.CanWrite) propertyInfo.SetValue(testResult, convertedValue);
                                }
                                else
                                {
                                    // Not a standard property, add to Additional Parameters dictionary
                                    var cnvValue = 0.0;
                                    // Unknown columns go into AdditionalParameters, as a double
                                    // when the text parses and as the raw string otherwise.
                                    if (double.TryParse(valuesList[i], out cnvValue))
                                    {
                                        testResult.AdditionalParameters.Add(propName, cnvValue);
                                    }
                                    else
                                    {
                                        testResult.AdditionalParameters.Add(propName, valuesList[i]);
                                    }
                                }
                            }
                            // Any parameter name containing "Thickness" turns the row into a
                            // CxFilmTestResult built from the parsed one.
                            if(testResult.AdditionalParameters.Any(x => x.Key.Contains("Thickness")))
                                testResult = new CxFilmTestResult(testResult);
                            testResults.Add(testResult);

                            index++;
                        }
                    }

                    // All parsed rows, in text order, become the report's collection; text with no
                    // column header line gives an empty collection.
                    result.ResultCollection = new CxTestResultCollection(testResults);

                    // Set the Start and End time on the TestReport
                    var date = result.Date;
                    // Start is rebuilt on Date's day with Start's clock time, and End is
                    // recomputed as Start plus the elapsed seconds, replacing any End read from
                    // the text. E.g. Start 08:15:30 and 12.5 seconds give End 08:15:42.5.
                    result.Start = new DateTime(date.Year, date.Month, date.Day, result.Start.Hour,
                        result.Start.Minute, result.Start.Second, result.Start.Millisecond);
                    result.End = result.Start.AddSeconds(result.TimeElapsedSeconds);
                    return true;
                }
            }
            catch (Exception)
            {
                // Any exception during parsing, such as an unknown name or an unparsable value,
                // discards the partial report.
                result = null;
                return false;
            }
        }
        /// <summary>
        /// Get the Statistical Result(Max,Min,Mean.....) acroding to result collection
        /// </summary>
        /// <param name="resultCollection"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <param name="average"></param>
        /// <param name="stdDev"></param>
        /// <param name="range"></param>
        /// <param name="uniformity"></param>
        /// <param name="stdPercent"></param>
        public static void GetStatisticalResults(CxTestResultCollection resultCollection, ref double max, ref double min, ref double average,
            ref double stdDev, ref double range, ref double uniformity, ref double stdPercent)
        {
            // Repeats ToCsv's row and column construction for the given collection without writing
            // any text, then passes the columns to GetResultHandlingOfValueList.
            StringBuilder str = new StringBuilder();

            // predefined property names.
            var primaryResultList = new[] { "Sequence", "MeanX", "MeanY",
            "R", "Z", "ZFS", "RecipeType", "RecipeName", "GOFPercentage", "MSE" }.ToList();
            // Same column rules as ToCsv: LayerCount only when a film result is present, and extra
            // parameters minus the fixed names.
            if ((resultCollection != null) && resultCollection.OfType<CxFilmTestResult>().Any())
            {
                primaryResultList.Add("LayerCount");
            }
            var secondaryResultList = new[]  { "Temperature", "FieldAlignment", "AlignmentScore",
            "Sigma", "Average", "Intensity", "PatternOrientation", "Message", "PixXDifference",
            "PixYDifference", "CordXDifference", "CordYDifference", "BeforeAutoFocusFS", "BeforeAutoFocusZ",
            "AfterAutoFocusFS", "AfterAutoFocusZ","X", "Y", "WSSystemCordX", "WSSystemCordY", "WSSystemCordRz",
            "WSSensorXBeforeFieldAlignment", "WSSensorYBeforeFieldAlignment", "WSSensorRzBeforeFieldAlignment",
            "WSSensorX", "WSSensorY", "WSSensorRz"}.ToList();

            // Not Predefined property names.
            var NotPredefinedPropertyList = resultCollection?.GetTestReportParameterNames()
                ?? new List<string>();
            var additionalPropertyList = NotPredefinedPropertyList.Except(primaryResultList).Except(secondaryResultList).ToList();

            // ColumnDisplayNames.
            var primaryResultDisplayNameList = GetColumnDisplayNames(primaryResultList);
            var secondaryResultDisplayNameList = GetColumnDisplayNames(secondaryResultList);

            // Fill in value strings.
            if (resultCollection != null)
            {
                List<List<string>> resultCollectionStringList = new List<List<string>>();

                List<List<string>> lResultCollectionStringList = new List<List<string>>();
                List<List<double>> resultCollectionDoubleList = new List<List<double>>();

                List<List<string>> statisticalValueString = new List<List<string>>();

                foreach (CxTestResult result in resultCollection)
                {
                    var primaryStringValueList = GetResultValueStrings(primaryResultList, result);
                    var additionalStringValueList = GetResultValueStringsInAdditional(additionalPropertyList, result);
                    var secondaryStringValueList = GetResultValueStrings(secondaryResultList, result);

                    var allStringListValueList = primaryStringValueList
                        .Concat(additionalStringValueList)
                        .Concat(secondaryStringValueList)
                        .ToList();
                    var allStringListValueListDeepCopy =
                        DeepCopy.DeepCopyObject(allStringListValueList);
                    // As in ToCsv, each row loses its first cell before the columns are formed.
                    if (allStringListValueListDeepCopy.Count() > 0)
                        allStringListValueListDeepCopy.RemoveAt(0);

                    resultCollectionStringList.Add(allStringListValueListDeepCopy);
                }
                try
                {
                    // An empty collection makes the first-row index throw; the empty catch below
                    // then ends the method with no further work.
                    for (int i = 0; i < resultCollectionStringList[0].Count; i++)
                    {
                        List<string> columnResult = new List<string>();
                        for (int j = 0; j < resultCollectionStringList.Count; j++)
                        {
                            columnResult.Add(resultCollectionStringList[j][i]);
                        }
                        lResultCollectionStringList.Add(columnResult);
                    }

                    foreach (var column in lResultCollectionStringList)
                    {
                        List<double> lColumn = new List<double>();

                        foreach (var oneGetColumn in column)
                        {
                            double lResult = 0;
                            if (Double.TryParse(oneGetColumn, out lResult))
                                lColumn.Add(lResult);
                            else
                            {
                                lColumn.Add(0);
                            }
                        }
                        resultCollectionDoubleList.Add(lColumn);
                    }

                    statisticalValueString = GetResultHandlingOfValueList(resultCollectionDoubleList);

                }
                catch (Exception)
                {
                }
            }
        }

        private static object ConvertStringValue(string propertyName, Type classType, string stringValue)
        {
            // The caller must pass a name that exists on classType, because the property's
            // declared type decides the conversion.
            var propertyInfo = classType.GetProperty(propertyName);
            var type = propertyInfo.PropertyType;
            object convertedValue = null;
            if (type == typeof(DateTime))
            {
                // Only DateTime properties with a DisplayFormat use the format inside "{0:...}",
                // e.g. "{0:yyyy-MM-dd HH:mm:ss}" yields yyyy-MM-dd HH:mm:ss. The text is read with
                // the invariant culture, matching how GetValueString wrote it.
                var format = propertyInfo.GetCustomAttribute<DisplayFormatAttribute>()?.DataFormatString;
                if (format != null)
                {
                    var regex = Regex.Match(format, @"\{0:([^)]*)\}");
                    if (regex.Groups.Count >= 2)
                    {
                        var formatString = regex.Groups[1].Value;
                        convertedValue =
                            DateTime.ParseExact(stringValue, formatString, CultureInfo.InvariantCulture.DateTimeFormat);
                    }
                }
            }

            // Every other type, and any DateTime without a format, goes through the TypeDescriptor
            // converter for the property's type.
            if (convertedValue == null)
            {
                var converter = TypeDescriptor.GetConverter(type);
                convertedValue = converter.ConvertFromString(stringValue);
            }
            return convertedValue;
        }

        private static List<string> GetColumnDisplayNames(IEnumerable<string> propertyNames)
        {
            List<string> columnDisplayNames = new List<string>();

            foreach (var name in propertyNames)
            {
                // Names are looked up first on CxTestResult and then on CxFilmTestResult, so a
                // property declared only on the film type still gets a display name.
                var propertyInfo = (typeof(CxTestResult).GetProperty(name) ??
                                   typeof(CxFilmTestResult).GetProperty(name));

                // Fill in column display values.
                columnDisplayNames.Add(GetDisplayName(propertyInfo));
            }

            return columnDisplayNames;
        }

        private static List<string> GetResultValueStrings(IEnumerable<string> propertyNames, CxTestResult result)
        {
            // Uses the result's runtime type, so a CxFilmTestResult exposes its own properties. A
            // name missing on that type gives an empty cell, keeping the row as wide as the fixed
            // lists.
            var resultType = result.GetType();
            List<string> stringValueList = new List<string>();

            foreach (var propertyName in propertyNames)
            {
                var property = resultType.GetProperty(propertyName);
                if (property == null)
                {
                    stringValueList.Add("");
                    continue;
                }

                string stringValue = GetValueString(property, result);

                stringValueList.Add(stringValue);
            }

            return stringValueList;
        }

        private static List<string> GetResultValueStringsInAdditional(IEnumerable<string> propertyNames,
            CxTestResult testResult)
        {
            // Values come from three places in order: AdditionalParameters, then the first N
            // dictionary holding the name, then the first K dictionary. A name found in none of
            // them gives "0".
            var additionalPara = testResult.AdditionalParameters;
            var tempNPara = testResult.NParametersDic;
            var tempKPara = testResult.KParametersDic;

            List<string> stringValueList = new List<string>();
            // With no AdditionalParameters the list stays empty, so the row gets no cells for the
            // extra block.
            if (additionalPara == null)
            {
                return stringValueList;
            }

            foreach (var propertyName in propertyNames)
            {

                if (string.IsNullOrEmpty(propertyName))
                {
                    stringValueList.Add("");
                    continue;
                }


                // hasValue lets only the first source that holds the name add a cell, so each name
                // yields exactly one cell.
                bool hasValue = false;
                if (additionalPara.ContainsKey(propertyName))
                {
                    stringValueList.Add(additionalPara[propertyName].ToString());
                    hasValue = true;
                }

                foreach (var nKV in tempNPara)
                {
                    if (!hasValue && nKV.Value.ContainsKey(propertyName))
                    {
                        stringValueList.Add(nKV.Value[propertyName].ToString());
                        hasValue = true;
                        break;
                    }
                }

                foreach (var kKV in tempKPara)
                {
                    if (!hasValue && kKV.Value.ContainsKey(propertyName))
                    {
                        stringValueList.Add(kKV.Value[propertyName].ToString());
                        hasValue = true;
                        break;
                    }
                }

                if (!hasValue)
                {
                    stringValueList.Add("0");
                }


            }
            return stringValueList;
        }

        /// <summary>
        /// Create string from collection using CSVDELIMITER.
        /// </summary>
        /// <param name="collection">Collection of string.</param>
        /// <returns>Return string.</returns>
        private string CsvJoinSubStrings(IEnumerable<string> collection)
        {
            // Values are joined as they are, without quoting, so a value that itself contains a
            // comma occupies two cells when TryParseCsvString splits the line.
            return string.Join(CSVDELIMITER.ToString(), collection);
        }

        /// <summary>
        /// Get CSV sub strings from property name list.
        /// </summary>
        /// <param name="propertyNames">Property name list.</param>
        /// <returns>Created CSV sub strings including property display name and value.</returns>
        private List<string> GetNameValueCsvSubStrings(IEnumerable<string> propertyNames)
        {
            // Each property yields two cells, its display name with a trailing colon and then its
            // value, e.g. RecipeName yields "RcpName:" followed by the recipe's name;
            // TryParseCsvString relies on that colon.
            List<string> stringValueList = new List<string>();

            foreach (var name in propertyNames)
            {
                var propertyInfo = typeof(TestReport).GetProperty(name);

                // Fill in property display name and value.
                stringValueList.Add(GetDisplayName(propertyInfo) + ":");
                stringValueList.Add(GetValueString(propertyInfo, this));
            }

            return stringValueList;
        }

        private static string GetDisplayName(PropertyInfo propertyInfo)
        {
            // Uses the DisplayAttribute name, falling back to the property name when the attribute
            // is missing or its name is empty, e.g. WaferID stays "WaferID".
            var displayName = propertyInfo.GetCustomAttribute<DisplayAttribute>()?.GetName();
            if ((displayName != null) && !string.IsNullOrEmpty(displayName))
                return displayName;

            return propertyInfo.Name;
        }

        private static string GetValueString(PropertyInfo propertyInfo, object target)
        {
            var value = propertyInfo.GetValue(target);
            // A property marked with EmptyDisplayValueAttribute always writes an empty cell,
            // whatever its value.
            var hasEmptyDisplayValueAttribute = propertyInfo.GetCustomAttribute<EmptyDisplayValueAttribute>();
            if (hasEmptyDisplayValueAttribute != null)
                return string.Empty;

            // Format strings apply only to non-numeric types. TimeElapsedSeconds is a double, so
            // its "{0:0.000}" is not used and 1.5 is written by plain ToString, while Start's
            // format produces yyyy-MM-dd HH:mm:ss text in the invariant culture.
            if (!IsNumeric(propertyInfo))
            {
                var formatString = propertyInfo.GetCustomAttribute<DisplayFormatAttribute>()?.DataFormatString;
                if (!string.IsNullOrEmpty(formatString))
                    return string.Format(CultureInfo.InvariantCulture, formatString, value);
            }

            // A null value gives an empty cell.
            return value?.ToString() ?? "";
        }

        ///////////////////////////////////////////////////////////////////////////////////////

        #region Methods used to determine whether a Property is a Numeric type.

        /// <summary>List of TypeCodes which are considered numeric.</summary>
        private static List<TypeCode> NumericTypeCodes
        {
            get
            {
                // A new list is built on every access.
                return new List<TypeCode>()
                {
                    TypeCode.Byte,
                    TypeCode.Decimal,
                    TypeCode.Double,
                    TypeCode.Int16,
                    TypeCode.Int32,
                    TypeCode.Int64,
                    TypeCode.SByte,
                    TypeCode.Single,
                    TypeCode.UInt16,
                    TypeCode.UInt32,
                    TypeCode.UInt64
                };
            }
        }

        /// <summary>
        /// Determine if the Property Type of the PropertyInfo is a Numeric Type.
        /// </summary>
        /// <param name="info">The PropertyInfo for the Property we're examining.</param>
        /// <returns>TRUE for Numeric Properties, FALSE otherwise.</returns>
        private static bool IsNumeric(PropertyInfo info)
        {
            TypeCode typeCode = System.Type.GetTypeCode(info.PropertyType);
            // Nullable types report TypeCode.Object, so their underlying type is checked instead,
            // e.g. double? counts as Double. For other object types such as List<double> the
            // underlying type is null, whose type code is Empty, so they are not numeric.
            if (typeCode == TypeCode.Object)
                typeCode = System.Type.GetTypeCode(Nullable.GetUnderlyingType(info.PropertyType));
            return (NumericTypeCodes.Any(x => x == typeCode));
        }

        #endregion // Methods used to determine whether a Property is a Numeric type.
    }

    #endregion // Class TestReport
}
