/*
 * Builds host-report payloads from one wafer's measurement results. The constructor flattens a
 * CxTestResult collection into parallel per-point lists: sequence text, MeanX, MeanY, R, Z, ZFS,
 * GOF and MSE, plus per-layer thickness rows and NK series. Each To...Report method turns those
 * lists, or bow or stress rows from the caller, into a nested LValue. Each item is an LValue that
 * pairs a name AValue with an LValue of its values as string AValues; the pad report nests such
 * items under one PAD entry per pad. A numeric series is usually followed by seven derived items,
 * and each report method stores the machine series in mStageType first, because under LONGEN
 * AddParaToReport appends units and summary values through AddParaInfo and AddParaData. An
 * exception inside a report method is logged, and the items built before it are still returned.
 */
namespace TALTALOR.Common.ResultHandling
{
    using Cimetrix.Library;
    using Cimetrix.Value;
    using TALTALOR.Common.Base;
    using TALTALOR.Common.FTP;
    using TALTALOR.Common.Logging;
    using TALTALOR.RecipeManager.RecipeRepository;
    using TALTALOR.RecipeManager.RecipeRepository.Stress;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Holds one wafer's results as parallel lists, where index i is the i-th result of the
    /// collection. So Sequence[i], X[i], GOF[i] and each Thickness[layer][i] all describe the same
    /// point. The report methods read these lists but never change them; the only field they write
    /// is mStageType.
    /// </summary>
    public class HostReport
    {
        #region 基本信息
        /// <summary>
        /// Neither the constructor nor the report methods set this property; the reports take wafer
        /// and lot IDs from Global.DVMap instead.
        /// </summary>
        public string WaferID { get; set; }
        public string LotID { get; set; }
        /// <summary>
        /// Nothing in this class sets this string property; the reports compute TotalPoint as a
        /// count when they run.
        /// </summary>
        public string TotalPoint { get; set; }
        public string SlotID { get; set; }
        #endregion

        #region 采集结果
        /// <summary>
        /// Filled through GetResultValueString, so each entry is the formatted Sequence property of
        /// one result. The pad report expects each entry to contain an em dash and takes the text
        /// after the first one as the pad name.
        /// </summary>
        public List<string> Sequence { get; set; }
        /// <summary>
        /// Read from each result's MeanX property. A result whose MeanX cannot be read as a double
        /// contributes 0.0 here instead of failing, because GetResultValue swallows the error.
        /// </summary>
        public List<double> X { get; set; }
        public List<double> Y { get; set; }
        public List<double> R { get; set; }
        public List<double> Z { get; set; }
        /// <summary>
        /// Read from each result's ZFS property but reported under the label FLSZ.
        /// </summary>
        public List<double> FLSZ { get; set; }
        public List<double> GOF { get; set; }
        public List<double> MSE { get; set; }
        /// <summary>
        /// Indexed as Thickness[layer][point]. A point that is a plain CxTestResult gets an empty
        /// string in every layer row, and each film point gets the text of its thickness for that
        /// layer.
        /// </summary>
        public List<List<string>> Thickness { get; set; }
        public List<List<double>> OCDResult { get; set; }

        /// <summary>
        /// Taken from the first result whose runtime type is exactly CxFilmTestResult. It stays 0
        /// when there is no such result or its LayerCount is null, which leaves Thickness with no
        /// rows.
        /// </summary>
        private int LayerCount { get; set; }

        /// <summary>
        /// Maps each NK name to one value per qualifying result, in collection order. The inline
        /// initializer keeps it an empty dictionary, never null, even when the constructor returns
        /// early on null input.
        /// </summary>
        public Dictionary<string, List<double>> NKListDic { get; set; } = new Dictionary<string, List<double>>();
        protected virtual List<string> PropertyList { get; set; }

        // 设备机型
        private MachineSeries mStageType { get; set; }
        #endregion

        #region 初始化测量结果
        /// <summary>
        /// Needs the whole collection up front. It reads the scalar series with one reflection
        /// lookup per result and property, then finds the layer count, then builds the NK series,
        /// then the thickness rows. Exceptions from GetResultValueString, the NK pairing or the
        /// thickness loop are not caught here and reach the caller.
        /// </summary>
        public HostReport(CxTestResultCollection resultCollection)
        {
            // With a null collection every list property and ResultCollection stay null. A later
            // report call then fails at its first list access and returns only the items added
            // before that point.
            if (resultCollection == null)
                return;

            ResultCollection = resultCollection;

            // Uses the string reader because Sequence is reported as text. Unlike the numeric
            // reads below, a result type without a Sequence property makes this line throw instead
            // of yielding a default.
            Sequence = ResultCollection.Select(x => GetResultValueString("Sequence", x)).ToList();
            // Each numeric series is one pass over the collection through GetResultValue, so these
            // seven lists and Sequence have exactly one entry per result in the same order. A
            // value that is missing, null or not a boxed double becomes 0.0; for example, a result
            // type with no ZFS property gives FLSZ entries of 0.0.
            X = ResultCollection.Select(x => GetResultValue("MeanX", x)).ToList();
            Y = ResultCollection.Select(x => GetResultValue("MeanY", x)).ToList();
            R = ResultCollection.Select(x => GetResultValue("R", x)).ToList();
            Z = ResultCollection.Select(x => GetResultValue("Z", x)).ToList();
            FLSZ = ResultCollection.Select(x => GetResultValue("ZFS", x)).ToList();
            GOF = ResultCollection.Select(x => GetResultValue("GOF", x)).ToList();
            MSE = ResultCollection.Select(x => GetResultValue("MSE", x)).ToList();
            // Reset before the scan, so a collection with no film results yields zero layers and
            // no thickness rows.
            LayerCount = 0;

            foreach (var item in ResultCollection)
            {
                // The test compares exact runtime types, so an instance of a class derived from
                // CxFilmTestResult is passed over. The loop breaks on the first match even when
                // its LayerCount is null, so later film results are never consulted for the count.
                if (item.GetType() == typeof(CxFilmTestResult))
                {
                    var r = (CxFilmTestResult)item;
                    if (r.LayerCount != null)
                    {
                        LayerCount = r.LayerCount.Value;
                    }
                    break;
                }
            }

            // Second pass: collects the NK entries of each result and appends them to NKListDic,
            // one value per name per qualifying result.
            foreach (var item in ResultCollection)
            {
                // Rebuilt for every result, so one result's entries never mix with another's
                // before the merge below.
                Dictionary<string, double> FormulaCoeNKDic = new Dictionary<string, double>();
                // A result qualifies only when it has N entries and exactly as many K entries. A
                // result that fails this adds nothing, so an NK list can be shorter than Sequence.
                // Its positions then no longer match point indexes, which the pad report relies
                // on.
                if (item.NParametersDic.Count > 0 && item.KParametersDic.Count == item.NParametersDic.Count)
                {
                    foreach (var Key in item.NParametersDic.Keys)
                    {
                        // Each outer N key must also be a K key. The K indexer throws for a
                        // missing key, and the exception leaves the constructor.
                        var nDic = item.NParametersDic[Key];
                        var kDic = item.KParametersDic[Key];

                        // Entries are paired by position in each inner dictionary's key order and
                        // stored interleaved. Example: N {"a": {n0: 1.46, n1: 0.02}} and K {"a":
                        // {k0: 0.0, k1: 0.001}} give n0=1.46, k0=0.0, n1=0.02, k1=0.001. The K
                        // inner dictionary needs at least as many keys as the N one, or kKeys[i]
                        // is out of range.
                        var nKeys = nDic.Keys.ToArray();
                        var kKeys = kDic.Keys.ToArray();
                        for (int i = 0; i < nKeys.Length; i++)
                        {
                            // Dictionary.Add throws on a repeated name. Names must therefore be
                            // unique across all outer keys of one result, and no N name may equal
                            // a K name; the exception is not caught here.
                            FormulaCoeNKDic.Add(nKeys[i].ToString(), nDic[nKeys[i]]);
                            FormulaCoeNKDic.Add(kKeys[i].ToString(), kDic[kKeys[i]]);
                        }
                    }
                    // Merge step: a name seen for the first time gets a new list, and later
                    // results append to it. Example: three qualifying results carrying n0 as 1.46,
                    // 1.47 and 1.45 give NKListDic["n0"] = [1.46, 1.47, 1.45]. If the second
                    // result did not qualify, the list would be [1.46, 1.45].
                    foreach (var key in FormulaCoeNKDic.Keys)
                    {
                        if (NKListDic.ContainsKey(key))
                        {
                            NKListDic[key].Add(FormulaCoeNKDic[key]);
                        }
                        else
                        {
                            List<double> ValueList = new List<double>();
                            ValueList.Add(FormulaCoeNKDic[key]);
                            NKListDic.Add(key, ValueList);
                        }
                    }
                }
            }

            // Created even when LayerCount is 0, so Thickness is an empty list rather than null
            // whenever the collection itself was not null.
            this.Thickness = new List<List<string>>();



            // One row per layer, each row spanning every point of the collection.
            for (int i = 0; i < this.LayerCount; i++)
            {
                // ToList runs the selector right away, while i still holds this layer's index. The
                // loop variable is one shared variable, so a deferred query would read whatever
                // value i has when it is finally enumerated.
                var re = ResultCollection.AsEnumerable().Select(x =>
                {
                    if (x.GetType() == typeof(CxFilmTestResult))
                    {
                        CxFilmTestResult c = (CxFilmTestResult)x;
                        // Each film result must carry at least LayerCount thickness entries. The
                        // count comes from the first film result only, and a shorter result throws
                        // here.
                        return c.Thickness[i].ToString();
                    }
                    else if (x.GetType() == typeof(CxTestResult))
                    {
                        // Plain CxTestResult points have no thickness, so they hold an empty
                        // string and keep every row as long as the collection.
                        return string.Empty;
                    }
                    else
                    {
                        // When there is at least one layer, any other result type stops
                        // construction with NotImplementedException. This includes types derived
                        // from the two handled ones, because the checks compare exact types.
                        throw new NotImplementedException("No implementation for this type");
                    }
                }).ToList();
                this.Thickness.Add(re);
            }
        }

        /// <summary>
        /// Public and settable, and the CL/CCL and pad reports read it again for max, min and mean.
        /// Replacing it after construction would mix statistics from the new collection with listed
        /// values and StdD taken from the lists built here.
        /// </summary>
        public CxTestResultCollection ResultCollection { get; set; }
        #endregion



        /// <summary>
        /// Flat report for the whole wafer. Items go into list in the order added, each through
        /// AddParaToReport, which consumes and clears value. thicknessName[i] names the series
        /// resultVale[i], so resultVale needs at least as many entries as thicknessName. Only the
        /// LONGEN and CL/CCL series add measurement items; any other series gets just WaferID,
        /// LotID and TotalPoint.
        /// </summary>
        public LValue ToReport(List<string> thicknessName, List<List<double>> resultVale, MachineSeries StageType)
        {
            // list collects the finished items. value is a scratch buffer reused for every item
            // and emptied by each AddParaToReport call, so each block must fill it right before
            // reporting.
            var list = new List<LValue>();
            var value = new List<object>();
            // Set before the first AddParaToReport, because that method decides per item whether
            // to append LONGEN unit and summary data.
            mStageType = StageType;
            try
            {
                // Wafer and lot IDs come from Global.DVMap, not from this object's WaferID and
                // LotID properties. Any exception in the try, here or later, jumps to the catch,
                // and the items already in list are still returned.
                value.Add(Global.DVMap["WaferID"].Value);
                AddParaToReport("WaferID", value, list);

                value.Add(Global.DVMap["LotID"].Value);
                AddParaToReport("LotID", value, list);
                // TotalPoint is the number of results, taken from X because every series list has
                // one entry per result.
                value.Add(X.Count);
                AddParaToReport("TotalPoint", value, list);


                //LONGEN iDM2000 只提供最原始的数据，其他的数据都需要计算，FS需要上报。
                if (mStageType == MachineSeries.LONGEN)
                {
                    // Em dashes in the sequence text become ASCII hyphens only in the sent copy.
                    // The stored Sequence keeps whatever em dashes it had, which the pad report
                    // splits on.
                    foreach (var item in this.Sequence)
                        value.Add(item.Replace('—', '-'));
                    AddParaToReport("Sequence", value, list);

                    foreach (var item in this.X)
                        value.Add(item);
                    AddParaToReport("X", value, list);

                    foreach (var item in this.Y)
                        value.Add(item);
                    AddParaToReport("Y", value, list);

                    // LONGEN sends each thickness series as given, without derived items.
                    // AddParaToReport then appends units and summary values for names that match
                    // AddParaInfo's rules.
                    for (int i = 0; i < thicknessName.Count; i++)
                    {
                        var Name = thicknessName[i];
                        var rateval = resultVale[i];
                        foreach (var item in rateval)
                            value.Add(item);
                        AddParaToReport(Name, value, list);
                    }


                    // LONGEN labels this series GOF, while the CL/CCL branch labels the same data
                    // NGOF. The host therefore receives a different key depending on the machine
                    // series.
                    foreach (var item in this.GOF)
                        value.Add(item);
                    AddParaToReport("GOF", value, list);

                    foreach (var item in this.MSE)
                        value.Add(item);
                    AddParaToReport("MSE", value, list);

                    // Z and FLSZ match AddParaInfo's Micron case. Under LONGEN both get a Micron
                    // unit, their label and summary values appended after the points.
                    foreach (var item in this.Z)
                        value.Add(item);
                    AddParaToReport("Z", value, list);

                    foreach (var item in this.FLSZ)
                        value.Add(item);
                    AddParaToReport("FLSZ", value, list);
                }
                else if (mStageType == MachineSeries.CL || mStageType == MachineSeries.CCL)
                {

                    foreach (var item in this.Sequence)
                        value.Add(item.Replace('—', '-'));
                    AddParaToReport("Sequence", value, list);

                    foreach (var item in this.X)
                        value.Add(item);
                    AddParaToReport("X", value, list);

                    // Max, min and mean re-read MeanX from ResultCollection through
                    // GetResultValue. Each aggregate enumerates this deferred query again, reading
                    // every result once more. Linq Max, Min and Average throw
                    // InvalidOperationException on an empty sequence, so a collection with no
                    // results ends the report here.
                    var meanX = ResultCollection.AsEnumerable().Select(x => GetResultValue("MeanX", x));
                    var maxX = meanX.Max();
                    value.Add(maxX);
                    AddParaToReport("Max(X)", value, list);
                    var minX = meanX.Min();
                    value.Add(minX);
                    AddParaToReport("MIN(X)", value, list);
                    var avgX = meanX.Average();
                    value.Add(avgX);
                    AddParaToReport("Mean(X)", value, list);
                    // Range is max minus min of the same values, e.g. 110 - 90 = 20.
                    var rangeX = maxX - minX;
                    value.Add(rangeX);
                    AddParaToReport("Range(X)", value, list);
                    // StdD comes from MathLib over the stored X list rather than the re-read
                    // query.
                    var stdX = MathLib.CalculateStdDev(this.X);
                    value.Add(stdX);
                    AddParaToReport("StdD(X)", value, list);
                    // %StdD is the plain ratio StdD / Mean, not multiplied by 100: StdD 5 over
                    // Mean 100 gives 0.05. A zero mean yields Infinity or NaN instead of an
                    // exception, because this is double division.
                    var StdXpct = stdX / avgX;
                    value.Add(StdXpct);
                    AddParaToReport("%StdD(X)", value, list);
                    // %NonU is Range / (2 * Mean). With points 90, 100 and 110, Range 20 and Mean
                    // 100 give 20 / 200 = 0.1.
                    var nonuX = rangeX / (2 * avgX);
                    value.Add(nonuX);
                    AddParaToReport("%NonU(X)", value, list);


                    // Y follows the same seven-item pattern, with max, min and mean taken from
                    // each result's MeanY property read again.
                    foreach (var item in this.Y)
                        value.Add(item);
                    AddParaToReport("Y", value, list);
                    var meanY = ResultCollection.AsEnumerable().Select(x => GetResultValue("MeanY", x));
                    var maxY = meanY.Max();
                    value.Add(maxY);
                    AddParaToReport("Max(Y)", value, list);
                    var minY = meanY.Min();
                    value.Add(minY);
                    AddParaToReport("MIN(Y)", value, list);
                    var avgY = meanY.Average();
                    value.Add(avgY);
                    AddParaToReport("Mean(Y)", value, list);
                    var rangeY = maxY - minY;
                    value.Add(rangeY);
                    AddParaToReport("Range(Y)", value, list);
                    var stdY = MathLib.CalculateStdDev(this.Y);
                    value.Add(stdY);
                    AddParaToReport("StdD(Y)", value, list);
                    var StdXpcY = stdY / avgY;
                    value.Add(StdXpcY);
                    AddParaToReport("%StdD(Y)", value, list);
                    var nonuY = rangeY / (2 * avgY);
                    value.Add(nonuY);
                    AddParaToReport("%NonU(Y)", value, list);

                    // this.R is needed here. The local R declared just below is in scope for the
                    // whole block, so a bare R would refer to that local before its declaration
                    // and would not compile.
                    foreach (var item in this.R)
                        value.Add(item);
                    AddParaToReport("R", value, list);
                    // The local query R shadows the property for the rest of this branch, so every
                    // later bare R means this query.
                    var R = ResultCollection.AsEnumerable().Select(x => GetResultValue("R", x));
                    var maxR = R.Max();
                    value.Add(maxR);
                    AddParaToReport("Max(R)", value, list);
                    var minR = R.Min();
                    value.Add(minR);
                    AddParaToReport("MIN(R)", value, list);
                    var avgR = R.Average();
                    value.Add(avgR);
                    AddParaToReport("Mean(R)", value, list);
                    var rangeR = maxR - minR;
                    value.Add(rangeR);
                    AddParaToReport("Range(R)", value, list);
                    var stdR = MathLib.CalculateStdDev(this.R);
                    value.Add(stdR);
                    AddParaToReport("StdD(R)", value, list);
                    var StdXpR = stdR / avgR;
                    value.Add(StdXpR);
                    AddParaToReport("%StdD(R)", value, list);
                    var nonuR = rangeR / (2 * avgR);
                    value.Add(nonuR);
                    AddParaToReport("%NonU(R)", value, list);

                    // Each thickness series is sent raw and then with its seven derived items,
                    // labelled from the caller's name: a name N gives Max(N), MIN(N), up to
                    // %NonU(N).
                    for (int i = 0; i < thicknessName.Count; i++)
                    {
                        var Name = thicknessName[i];
                        var rateval = resultVale[i];
                        foreach (var item in rateval)
                            value.Add(item);
                        AddParaToReport(Name, value, list);

                        if (resultVale.Count > 0)
                        {
                            var max = resultVale[i].Select(item => Convert.ToDouble(item)).Max();
                            value.Add(max);
                            AddParaToReport("Max(" + Name + ")", value, list);
                            var min = resultVale[i].Select(item => Convert.ToDouble(item)).Min();
                            value.Add(min);
                            AddParaToReport("MIN(" + Name + ")", value, list);
                            var avg = resultVale[i].Select(item => Convert.ToDouble(item)).Average();
                            value.Add(avg);
                            AddParaToReport("Mean(" + Name + ")", value, list);
                            var Range = max - min;
                            value.Add(Range);
                            AddParaToReport("Range(" + Name + ")", value, list);
                            // StdD is taken over a fresh list copy of the same series.
                            var std = MathLib.CalculateStdDev(resultVale[i].Select(item => Convert.ToDouble(item)).ToList());
                            value.Add(std);
                            AddParaToReport("StdD(" + Name + ")", value, list);
                            var Stdpc = std / avg;
                            value.Add(Stdpc);
                            AddParaToReport("%StdD(" + Name + ")", value, list);
                            var Nonu = Range / (2 * avg);
                            value.Add(Nonu);
                            AddParaToReport("%NonU(" + Name + ")", value, list);
                        }


                    }

                    // Every NK name becomes its own item, labelled with the name itself and
                    // followed by its seven derived items. A list here always has at least one
                    // value, because a name is only created together with its first value, so
                    // these aggregates never see an empty list.
                    foreach (var item in NKListDic.Keys)
                    {
                        foreach (var val in NKListDic[item])
                        {
                            value.Add(val);
                        }
                        AddParaToReport(item, value, list);

                        var ValueList = NKListDic[item];
                        string Name = item;


                        var max = ValueList.Select(p => Convert.ToDouble(p)).Max();
                        value.Add(max);
                        AddParaToReport("Max(" + Name + ")", value, list);
                        var min = ValueList.Select(p => Convert.ToDouble(p)).Min();
                        value.Add(min);
                        AddParaToReport("MIN(" + Name + ")", value, list);
                        var avg = ValueList.Select(p => Convert.ToDouble(p)).Average();
                        value.Add(avg);
                        AddParaToReport("Mean(" + Name + ")", value, list);
                        var Range = max - min;
                        value.Add(Range);
                        AddParaToReport("Range(" + Name + ")", value, list);
                        var std = MathLib.CalculateStdDev(ValueList.Select(p => Convert.ToDouble(p)).ToList());
                        value.Add(std);
                        AddParaToReport("StdD(" + Name + ")", value, list);
                        var Stdpc = std / avg;
                        value.Add(Stdpc);
                        AddParaToReport("%StdD(" + Name + ")", value, list);
                        var Nonu = Range / (2 * avg);
                        value.Add(Nonu);
                        AddParaToReport("%NonU(" + Name + ")", value, list);
                    }

                    // The GOF series is reported under the label NGOF in this branch, and its
                    // derived items use NGOF in their labels too.
                    foreach (var item in this.GOF)
                        value.Add(item);
                    AddParaToReport("NGOF", value, list);
                    // From here on the local GOF query shadows the property, which is why the raw
                    // loop just above uses this.GOF.
                    var GOF = ResultCollection.AsEnumerable().Select(x => GetResultValue("GOF", x));
                    var maxGOF = GOF.Max();
                    value.Add(maxGOF);
                    AddParaToReport("Max(NGOF)", value, list);
                    var minGOF = GOF.Min();
                    value.Add(minGOF);
                    AddParaToReport("MIN(NGOF)", value, list);
                    var avgGOF = GOF.Average();
                    value.Add(avgGOF);
                    AddParaToReport("Mean(NGOF)", value, list);
                    var rangeGOF = maxGOF - minGOF;
                    value.Add(rangeGOF);
                    AddParaToReport("Range(NGOF)", value, list);
                    var stdGOF = MathLib.CalculateStdDev(this.GOF);
                    value.Add(stdGOF);
                    AddParaToReport("StdD(NGOF)", value, list);
                    var StdXpGOF = stdGOF / avgGOF;
                    value.Add(StdXpGOF);
                    AddParaToReport("%StdD(NGOF)", value, list);
                    var nonuGOF = rangeGOF / (2 * avgGOF);
                    value.Add(nonuGOF);
                    AddParaToReport("%NonU(NGOF)", value, list);

                    // MSE follows the same pattern, reading each result's MSE property again
                    // through GetResultValue for max, min and mean.
                    foreach (var item in this.MSE)
                        value.Add(item);
                    AddParaToReport("MSE", value, list);
                    var MSE = ResultCollection.AsEnumerable().Select(x => GetResultValue("MSE", x));
                    var maxMSE = MSE.Max();
                    value.Add(maxMSE);
                    AddParaToReport("Max(MSE)", value, list);
                    var minMSE = MSE.Min();
                    value.Add(minMSE);
                    AddParaToReport("MIN(MSE)", value, list);
                    var avgMSE = MSE.Average();
                    value.Add(avgMSE);
                    AddParaToReport("Mean(MSE)", value, list);
                    var rangeMSE = maxMSE - minMSE;
                    value.Add(rangeMSE);
                    AddParaToReport("Range(MSE)", value, list);
                    var stdMSE = MathLib.CalculateStdDev(this.MSE);
                    value.Add(stdMSE);
                    AddParaToReport("StdD(MSE)", value, list);
                    var StdXMSE = stdMSE / avgMSE;
                    value.Add(StdXMSE);
                    AddParaToReport("%StdD(MSE)", value, list);
                    var nonuMSE = rangeMSE / (2 * avgMSE);
                    value.Add(nonuMSE);
                    AddParaToReport("%NonU(MSE)", value, list);


                    // Z statistics likewise come from the re-read Z property, while StdD uses the
                    // stored Z list.
                    foreach (var item in this.Z)
                        value.Add(item);
                    AddParaToReport("Z", value, list);
                    var Z = ResultCollection.AsEnumerable().Select(x => GetResultValue("Z", x));
                    var maxZ = Z.Max();
                    value.Add(maxZ);
                    AddParaToReport("Max(Z)", value, list);
                    var minZ = Z.Min();
                    value.Add(minZ);
                    AddParaToReport("MIN(Z)", value, list);
                    var avgZ = Z.Average();
                    value.Add(avgZ);
                    AddParaToReport("Mean(Z)", value, list);
                    var rangeZ = maxZ - minZ;
                    value.Add(rangeZ);
                    AddParaToReport("Range(Z)", value, list);
                    var stdZ = MathLib.CalculateStdDev(this.Z);
                    value.Add(stdZ);
                    AddParaToReport("StdD(Z)", value, list);
                    var StdXpZ = stdZ / avgZ;
                    value.Add(StdXpZ);
                    AddParaToReport("%StdD(Z)", value, list);
                    var nonuZ = rangeZ / (2 * avgZ);
                    value.Add(nonuZ);
                    AddParaToReport("%NonU(Z)", value, list);

                    // FLSZ is the one series in this branch whose max, min and mean come from the
                    // stored list rather than from ResultCollection.
                    foreach (var item in this.FLSZ)
                        value.Add(item);
                    AddParaToReport("FLSZ", value, list);
                    // Select(item => item) only wraps the list in a deferred query; each aggregate
                    // below enumerates the list again.
                    var FLSZ = this.FLSZ.Select(item => item);
                    var maxFLSZ = FLSZ.Max();
                    value.Add(maxFLSZ);
                    AddParaToReport("Max(FLSZ)", value, list);
                    var minFLSZ = FLSZ.Min();
                    value.Add(minFLSZ);
                    AddParaToReport("MIN(FLSZ)", value, list);
                    var avgFLSZ = FLSZ.Average();
                    value.Add(avgFLSZ);
                    AddParaToReport("Mean(FLSZ)", value, list);
                    var rangeFLSZ = maxFLSZ - minFLSZ;
                    value.Add(rangeFLSZ);
                    AddParaToReport("Range(FLSZ)", value, list);
                    var stdFLSZ = MathLib.CalculateStdDev(FLSZ.ToList());
                    value.Add(stdFLSZ);
                    AddParaToReport("StdD(FLSZ)", value, list);
                    var StdXpFLSZ = stdFLSZ / avgFLSZ;
                    value.Add(StdXpFLSZ);
                    AddParaToReport("%StdD(FLSZ)", value, list);
                    var nonuFLSZ = rangeFLSZ / (2 * avgFLSZ);
                    value.Add(nonuFLSZ);
                    AddParaToReport("%NonU(FLSZ)", value, list);
                }
            }
            catch (Exception ex)
            {
                // A failure in either branch is logged with its message and stack trace and then
                // swallowed. The caller gets the items completed before the failure and no other
                // sign of it.
                TALTALOR.Common.Logging.Log.WriteIfEnabled(LogCategory.ERROR, "HostReport", "Host report send error, message = " + ex.Message + ", location =" + ex.StackTrace);
            }

            // The result is one LValue whose elements are the item LValues, in the order they were
            // added.
            var lValue = new LValue(list);
            return lValue;
        }

        /// <summary>
        /// Per-pad report. After the header items it groups points by the pad name in their
        /// Sequence text and emits one PAD entry per pad, each holding that pad's raw values and
        /// derived items for every series. Pad members are picked by point index, so positions in
        /// every stored list and in each resultVale[i] must line up with points.
        /// </summary>
        public LValue ToReportBJ_TORVETRA(List<string> thicknessName, List<List<double>> resultVale, MachineSeries StageType, MeasureType MeasureType)
        {
            var list = new List<LValue>();

            var value = new List<object>();
            mStageType = StageType;
            try
            {
                value.Add(Global.DVMap["WaferID"].Value);

                AddParaToReport("WaferID", value, list);

                value.Add(Global.DVMap["LotID"].Value);
                AddParaToReport("LotID", value, list);
                // TotalPoint counts all points of the wafer, not the points of one pad.
                value.Add(X.Count);
                AddParaToReport("TotalPoint", value, list);
                // MeasureType is sent as its enum name via ToString.
                value.Add(MeasureType.ToString());
                AddParaToReport("MeasureType", value, list);

                // Maps each pad name to the indexes of its points, in Sequence order.
                Dictionary<string, List<int>> srcIndex = new Dictionary<string, List<int>>();
                int start = 0;
                foreach (var item in this.Sequence)
                {
                    // The pad name is the text between the first em dash and the next one, if any.
                    // Example: Sequence 1—A, 2—B, 3—A gives A → [0, 2] and B → [1]. An entry with
                    // no em dash throws IndexOutOfRangeException, which ends the report after the
                    // header items.
                    var padName = item.Split('—')[1];

                    if (srcIndex.ContainsKey(padName))
                    {
                        srcIndex[padName].Add(start);
                    }
                    else
                    {
                        var lst = new List<int>();
                        lst.Add(start);
                        srcIndex.Add(padName, lst);
                    }
                    start++;
                }

                // A separate copy of the grouping, built from new List<int> instances; the loop
                // below reads only this copy.
                Dictionary<string, List<int>> dstIdnex = new Dictionary<string, List<int>>();
                foreach (var item in srcIndex)
                {
                    List<int> value1 = new List<int>();
                    value1.AddRange(item.Value);
                    dstIdnex.Add(item.Key, value1);
                }

                // Each pad is built in list2 and added to list only after its last series. A
                // failure inside a pad drops that pad's partial items and all later pads, while
                // earlier pads stay in the report.
                foreach (var item in dstIdnex)
                {
                    // A per-pad item list and scratch buffer, kept apart from the top-level list
                    // and value so that a pad's items nest under its PAD entry.
                    List<LValue> list2 = new List<LValue>();
                    var value2 = new List<object>();

                    // GetPadValues picks this pad's entries by point index; with the example
                    // grouping, pad A takes positions 0 and 2 from every series.
                    foreach (var item1 in GetPadValues(this.Sequence, item.Value))
                        value2.Add(item1.Replace('—', '-'));
                    AddParaToReport("Sequence", value2, list2);

                    foreach (var item1 in GetPadValues(this.X, item.Value))
                        value2.Add(item1);
                    AddParaToReport("X", value2, list2);

                    // The local X shadows the property inside this loop body, so the stored lists
                    // are reached as this.X.
                    var X = GetPadValues(ResultCollection.AsEnumerable().Select(x => GetResultValue("MeanX", x)).ToList(), item.Value);
                    var maxX = X.Max();
                    value2.Add(maxX);
                    AddParaToReport("Max(X)", value2, list2);
                    var minX = X.Min();
                    value2.Add(minX);
                    AddParaToReport("MIN(X)", value2, list2);
                    var avgX = X.Average();
                    value2.Add(avgX);
                    AddParaToReport("Mean(X)", value2, list2);
                    var rangeX = maxX - minX;
                    value2.Add(rangeX);
                    AddParaToReport("Range(X)", value2, list2);
                    // StdD uses the stored X values for this pad. Max, min and mean come from
                    // MeanX re-read from ResultCollection and filtered the same way.
                    var stdX = MathLib.CalculateStdDev(GetPadValues(this.X, item.Value));
                    value2.Add(stdX);
                    AddParaToReport("StdD(X)", value2, list2);
                    var StdXpct = stdX / avgX;
                    value2.Add(StdXpct);
                    AddParaToReport("%StdD(X)", value2, list2);
                    var nonuX = rangeX / (2 * avgX);
                    value2.Add(nonuX);
                    AddParaToReport("%NonU(X)", value2, list2);


                    // Y and R per pad follow the X pattern, with MeanY and R re-read and filtered
                    // by the same point indexes.
                    foreach (var item1 in GetPadValues(this.Y, item.Value))
                        value2.Add(item1);
                    AddParaToReport("Y", value2, list2);
                    var Y = GetPadValues(ResultCollection.AsEnumerable().Select(x => GetResultValue("MeanY", x)).ToList(), item.Value);
                    var maxY = Y.Max();
                    value2.Add(maxY);
                    AddParaToReport("Max(Y)", value2, list2);
                    var minY = Y.Min();
                    value2.Add(minY);
                    AddParaToReport("MIN(Y)", value2, list2);
                    var avgY = Y.Average();
                    value2.Add(avgY);
                    AddParaToReport("Mean(Y)", value2, list2);
                    var rangeY = maxY - minY;
                    value2.Add(rangeY);
                    AddParaToReport("Range(Y)", value2, list2);
                    var stdY = MathLib.CalculateStdDev(GetPadValues(this.Y, item.Value));
                    value2.Add(stdY);
                    AddParaToReport("StdD(Y)", value2, list2);
                    var StdXpcY = stdY / avgY;
                    value2.Add(StdXpcY);
                    AddParaToReport("%StdD(Y)", value2, list2);
                    var nonuY = rangeY / (2 * avgY);
                    value2.Add(nonuY);
                    AddParaToReport("%NonU(Y)", value2, list2);

                    foreach (var item1 in GetPadValues(this.R, item.Value))
                        value2.Add(item1);
                    AddParaToReport("R", value2, list2);
                    var R = GetPadValues(ResultCollection.AsEnumerable().Select(x => GetResultValue("R", x)).ToList(), item.Value);
                    var maxR = R.Max();
                    value2.Add(maxR);
                    AddParaToReport("Max(R)", value2, list2);
                    var minR = R.Min();
                    value2.Add(minR);
                    AddParaToReport("MIN(R)", value2, list2);
                    var avgR = R.Average();
                    value2.Add(avgR);
                    AddParaToReport("Mean(R)", value2, list2);
                    var rangeR = maxR - minR;
                    value2.Add(rangeR);
                    AddParaToReport("Range(R)", value2, list2);
                    var stdR = MathLib.CalculateStdDev(GetPadValues(this.R, item.Value));
                    value2.Add(stdR);
                    AddParaToReport("StdD(R)", value2, list2);
                    var StdXpR = stdR / avgR;
                    value2.Add(StdXpR);
                    AddParaToReport("%StdD(R)", value2, list2);
                    var nonuR = rangeR / (2 * avgR);
                    value2.Add(nonuR);
                    AddParaToReport("%NonU(R)", value2, list2);

                    // resultVale[i] is filtered by the pad's point indexes, so each thickness
                    // series must hold one value per point, not one per pad.
                    for (int i = 0; i < thicknessName.Count; i++)
                    {
                        var Name = thicknessName[i];
                        var rateval = GetPadValues(resultVale[i], item.Value);

                        // A layer whose values are all zero for this pad is logged with its index
                        // and left out of this pad entirely, raw values and statistics alike. For
                        // example, [0, 0] is skipped, while [0, 3.2] is reported.
                        if (rateval.All(f => f == 0))
                        {
                            TALTALOR.Common.Logging.Log.WriteIfEnabled(LogCategory.ERROR, "HostReport", i.ToString() + " ResultValeList is all 0.");
                            continue;
                        }


                        foreach (var item1 in rateval)
                            value2.Add(item1);
                        AddParaToReport(Name, value2, list2);

                        if (resultVale.Count > 0)
                        {
                            // The remaining aggregates always see at least one value, since every
                            // pad has at least one point index.
                            var max = rateval.Select(item1 => Convert.ToDouble(item1)).Max();
                            value2.Add(max);
                            AddParaToReport("Max(" + Name + ")", value2, list2);
                            var min = rateval.Select(item1 => Convert.ToDouble(item1)).Min();
                            value2.Add(min);
                            AddParaToReport("MIN(" + Name + ")", value2, list2);
                            var avg = rateval.Select(item1 => Convert.ToDouble(item1)).Average();
                            value2.Add(avg);
                            AddParaToReport("Mean(" + Name + ")", value2, list2);
                            var Range = max - min;
                            value2.Add(Range);
                            AddParaToReport("Range(" + Name + ")", value2, list2);
                            var std = MathLib.CalculateStdDev(rateval.Select(item1 => Convert.ToDouble(item1)).ToList());
                            value2.Add(std);
                            AddParaToReport("StdD(" + Name + ")", value2, list2);
                            var Stdpc = std / avg;
                            value2.Add(Stdpc);
                            AddParaToReport("%StdD(" + Name + ")", value2, list2);
                            var Nonu = Range / (2 * avg);
                            value2.Add(Nonu);
                            AddParaToReport("%NonU(" + Name + ")", value2, list2);
                        }
                    }

                    // NK series are filtered by point index too, which requires each NK list to
                    // have an entry for every point. A shorter list throws
                    // ArgumentOutOfRangeException and ends the report at this pad.
                    foreach (var item1 in NKListDic.Keys)
                    {
                        foreach (var val in GetPadValues(NKListDic[item1], item.Value))
                        {
                            value2.Add(val);
                        }
                        // Unlike the thickness series, the raw NK values are reported before the
                        // zero test. An all-zero NK series therefore still appears for the pad,
                        // but without derived items.
                        AddParaToReport(item1, value2, list2);

                        var ValueList = GetPadValues(NKListDic[item1], item.Value);

                        if (ValueList.All(f => f == 0))
                        {
                            continue;
                        }

                        string Name = item1;


                        var max = ValueList.Select(p => Convert.ToDouble(p)).Max();
                        value2.Add(max);
                        AddParaToReport("Max(" + Name + ")", value2, list2);
                        var min = ValueList.Select(p => Convert.ToDouble(p)).Min();
                        value2.Add(min);
                        AddParaToReport("MIN(" + Name + ")", value2, list2);
                        var avg = ValueList.Select(p => Convert.ToDouble(p)).Average();
                        value2.Add(avg);
                        AddParaToReport("Mean(" + Name + ")", value2, list2);
                        var Range = max - min;
                        value2.Add(Range);
                        AddParaToReport("Range(" + Name + ")", value2, list2);
                        var std = MathLib.CalculateStdDev(ValueList.Select(p => Convert.ToDouble(p)).ToList());
                        value2.Add(std);
                        AddParaToReport("StdD(" + Name + ")", value2, list2);
                        var Stdpc = std / avg;
                        value2.Add(Stdpc);
                        AddParaToReport("%StdD(" + Name + ")", value2, list2);
                        var Nonu = Range / (2 * avg);
                        value2.Add(Nonu);
                        AddParaToReport("%NonU(" + Name + ")", value2, list2);
                    }

                    // Pad GOF is labelled NGOF, as in the CL/CCL flat report.
                    foreach (var item1 in GetPadValues(this.GOF, item.Value))
                        value2.Add(item1);
                    AddParaToReport("NGOF", value2, list2);
                    // GOF, MSE and Z per pad likewise re-read their properties from
                    // ResultCollection for max, min and mean, and take StdD from the stored lists.
                    var GOF = GetPadValues(ResultCollection.AsEnumerable().Select(x => GetResultValue("GOF", x)).ToList(), item.Value);
                    var maxGOF = GOF.Max();
                    value2.Add(maxGOF);
                    AddParaToReport("Max(NGOF)", value2, list2);
                    var minGOF = GOF.Min();
                    value2.Add(minGOF);
                    AddParaToReport("MIN(NGOF)", value2, list2);
                    var avgGOF = GOF.Average();
                    value2.Add(avgGOF);
                    AddParaToReport("Mean(NGOF)", value2, list2);
                    var rangeGOF = maxGOF - minGOF;
                    value2.Add(rangeGOF);
                    AddParaToReport("Range(NGOF)", value2, list2);
                    var stdGOF = MathLib.CalculateStdDev(GetPadValues(this.GOF, item.Value));
                    value2.Add(stdGOF);
                    AddParaToReport("StdD(NGOF)", value2, list2);
                    var StdXpGOF = stdGOF / avgGOF;
                    value2.Add(StdXpGOF);
                    AddParaToReport("%StdD(NGOF)", value2, list2);
                    var nonuGOF = rangeGOF / (2 * avgGOF);
                    value2.Add(nonuGOF);
                    AddParaToReport("%NonU(NGOF)", value2, list2);

                    foreach (var item1 in GetPadValues(this.MSE, item.Value))
                        value2.Add(item1);
                    AddParaToReport("MSE", value2, list2);
                    var MSE = GetPadValues(ResultCollection.AsEnumerable().Select(x => GetResultValue("MSE", x)).ToList(), item.Value);
                    var maxMSE = MSE.Max();
                    value2.Add(maxMSE);
                    AddParaToReport("Max(MSE)", value2, list2);
                    var minMSE = MSE.Min();
                    value2.Add(minMSE);
                    AddParaToReport("MIN(MSE)", value2, list2);
                    var avgMSE = MSE.Average();
                    value2.Add(avgMSE);
                    AddParaToReport("Mean(MSE)", value2, list2);
                    var rangeMSE = maxMSE - minMSE;
                    value2.Add(rangeMSE);
                    AddParaToReport("Range(MSE)", value2, list2);
                    var stdMSE = MathLib.CalculateStdDev(GetPadValues(this.MSE, item.Value));
                    value2.Add(stdMSE);
                    AddParaToReport("StdD(MSE)", value2, list2);
                    var StdXMSE = stdMSE / avgMSE;
                    value2.Add(StdXMSE);
                    AddParaToReport("%StdD(MSE)", value2, list2);
                    var nonuMSE = rangeMSE / (2 * avgMSE);
                    value2.Add(nonuMSE);
                    AddParaToReport("%NonU(MSE)", value2, list2);


                    foreach (var item1 in GetPadValues(this.Z, item.Value))
                        value2.Add(item1);
                    AddParaToReport("Z", value2, list2);
                    var Z = GetPadValues(ResultCollection.AsEnumerable().Select(x => GetResultValue("Z", x)).ToList(), item.Value);
                    var maxZ = Z.Max();
                    value2.Add(maxZ);
                    AddParaToReport("Max(Z)", value2, list2);
                    var minZ = Z.Min();
                    value2.Add(minZ);
                    AddParaToReport("MIN(Z)", value2, list2);
                    var avgZ = Z.Average();
                    value2.Add(avgZ);
                    AddParaToReport("Mean(Z)", value2, list2);
                    var rangeZ = maxZ - minZ;
                    value2.Add(rangeZ);
                    AddParaToReport("Range(Z)", value2, list2);
                    var stdZ = MathLib.CalculateStdDev(GetPadValues(this.Z, item.Value));
                    value2.Add(stdZ);
                    AddParaToReport("StdD(Z)", value2, list2);
                    var StdXpZ = stdZ / avgZ;
                    value2.Add(StdXpZ);
                    AddParaToReport("%StdD(Z)", value2, list2);
                    var nonuZ = rangeZ / (2 * avgZ);
                    value2.Add(nonuZ);
                    AddParaToReport("%NonU(Z)", value2, list2);

                    foreach (var item1 in GetPadValues(this.FLSZ, item.Value))
                        value2.Add(item1);
                    AddParaToReport("FLSZ", value2, list2);
                    // FLSZ statistics come from the stored list filtered to this pad, not from
                    // ResultCollection.
                    var FLSZ = GetPadValues(this.FLSZ, item.Value).Select(item1 => item1);
                    var maxFLSZ = FLSZ.Max();
                    value2.Add(maxFLSZ);
                    AddParaToReport("Max(FLSZ)", value2, list2);
                    var minFLSZ = FLSZ.Min();
                    value2.Add(minFLSZ);
                    AddParaToReport("MIN(FLSZ)", value2, list2);
                    var avgFLSZ = FLSZ.Average();
                    value2.Add(avgFLSZ);
                    AddParaToReport("Mean(FLSZ)", value2, list2);
                    var rangeFLSZ = maxFLSZ - minFLSZ;
                    value2.Add(rangeFLSZ);
                    AddParaToReport("Range(FLSZ)", value2, list2);
                    var stdFLSZ = MathLib.CalculateStdDev(FLSZ.ToList());
                    value2.Add(stdFLSZ);
                    AddParaToReport("StdD(FLSZ)", value2, list2);
                    var StdXpFLSZ = stdFLSZ / avgFLSZ;
                    value2.Add(StdXpFLSZ);
                    AddParaToReport("%StdD(FLSZ)", value2, list2);
                    var nonuFLSZ = rangeFLSZ / (2 * avgFLSZ);
                    value2.Add(nonuFLSZ);
                    AddParaToReport("%NonU(FLSZ)", value2, list2);

                    // The pad entry pairs a label AValue with the LValue of the pad's items, the
                    // same two-part shape AddParaToReport gives single items.
                    List<CxValue> cxValue = new List<CxValue>();
                    // The label is PAD followed directly by the pad name, so pad A becomes PADA.
                    cxValue.Add(new AValue("PAD" + item.Key));
                    cxValue.Add(new LValue(list2));

                    list.Add(new LValue(cxValue));
                }
            }
            catch (Exception ex)
            {
                // Logged the same way as in the flat report; completed pads are still returned.
                TALTALOR.Common.Logging.Log.WriteIfEnabled(LogCategory.ERROR, "HostReport", "Host report send error, message = " + ex.Message + ", location =" + ex.StackTrace);
            }

            var lValue = new LValue(list);
            return lValue;
        }
        /// <summary>
        /// Bow report built from rows passed in by the caller instead of the constructor's lists.
        /// Each column is sent as raw values followed by the seven derived items, in a fixed column
        /// order.
        /// </summary>
        public LValue ToBowReport(List<BowResult> resultVale, MachineSeries StageType)
        {
            var list = new List<LValue>();

            var value = new List<object>();
            mStageType = StageType;
            try
            {
                value.Add(Global.DVMap["WaferID"].Value);

                AddParaToReport("WaferID", value, list);

                value.Add(Global.DVMap["LotID"].Value);
                AddParaToReport("LotID", value, list);
                // TotalPoint is the number of rows passed in, independent of ResultCollection.
                value.Add(resultVale.Count);
                AddParaToReport("TotalPoint", value, list);

                // Seq values are sent through ToString in AddParaToReport, without the em dash
                // replacement the film reports apply to Sequence.
                foreach (var item in resultVale)
                    value.Add(item.Seq);
                AddParaToReport("Sequence", value, list);

                foreach (var item in resultVale)
                    value.Add(item.PointX);
                AddParaToReport("PointX", value, list);

                // Each column is projected into its own list once, and that list feeds Max, Min,
                // Average and MathLib.CalculateStdDev.
                var pointX = resultVale.Select(x => x.PointX).ToList();
                var maxposiX = pointX.Max();
                value.Add(maxposiX);
                AddParaToReport("Max(PointX)", value, list);
                var minposiX = pointX.Min();
                value.Add(minposiX);
                AddParaToReport("MIN(PointX)", value, list);
                var avgposiX = pointX.Average();
                value.Add(avgposiX);
                AddParaToReport("Mean(PointX)", value, list);
                var rangeposiX = maxposiX - minposiX;
                value.Add(rangeposiX);
                AddParaToReport("Range(PointX)", value, list);
                var stdposiX = MathLib.CalculateStdDev(pointX);
                value.Add(stdposiX);
                AddParaToReport("StdD(PointX)", value, list);
                var StdposiXpct = stdposiX / avgposiX;
                value.Add(StdposiXpct);
                AddParaToReport("%StdD(PointX)", value, list);
                // For a column of 98, 100 and 102 this gives Range 4 and %NonU 4 / 200 = 0.02.
                var nonuposiX = rangeposiX / (2 * avgposiX);
                value.Add(nonuposiX);
                AddParaToReport("%NonU(PointX)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.PointY);
                AddParaToReport("PointY", value, list);
                var pointY = resultVale.Select(x => x.PointY).ToList();
                var maxposiY = pointY.Max();
                value.Add(maxposiY);
                AddParaToReport("Max(PointY)", value, list);
                var minposiY = pointY.Min();
                value.Add(minposiY);
                AddParaToReport("MIN(PointY)", value, list);
                var avgposiY = pointY.Average();
                value.Add(avgposiY);
                AddParaToReport("Mean(PointY)", value, list);
                var rangeposiY = maxposiY - minposiY;
                value.Add(rangeposiY);
                AddParaToReport("Range(PointY)", value, list);
                var stdposiY = MathLib.CalculateStdDev(pointY);
                value.Add(stdposiY);
                AddParaToReport("StdD(PointY)", value, list);
                var StdposiYpct = stdposiY / avgposiY;
                value.Add(StdposiYpct);
                AddParaToReport("%StdD(PointY)", value, list);
                var nonuposiY = rangeposiY / (2 * avgposiY);
                value.Add(nonuposiY);
                AddParaToReport("%NonU(PointY)", value, list);


                // StageR and StageRz repeat the same seven-item pattern, labelled with the row
                // property names.
                foreach (var item in resultVale)
                    value.Add(item.StageR);
                AddParaToReport("StageR", value, list);
                var StageR = resultVale.Select(x => x.StageR).ToList();
                var maxStageR = StageR.Max();
                value.Add(maxStageR);
                AddParaToReport("Max(StageR)", value, list);
                var minStageR = StageR.Min();
                value.Add(minStageR);
                AddParaToReport("MIN(StageR)", value, list);
                var avgStageR = StageR.Average();
                value.Add(avgStageR);
                AddParaToReport("Mean(StageR)", value, list);
                var rangeStageR = maxStageR - minStageR;
                value.Add(rangeStageR);
                AddParaToReport("Range(StageR)", value, list);
                var stdStageR = MathLib.CalculateStdDev(StageR);
                value.Add(stdStageR);
                AddParaToReport("StdD(StageR)", value, list);
                var StageRpct = stdStageR / avgStageR;
                value.Add(StageRpct);
                AddParaToReport("%StdD(StageR)", value, list);
                var nonuStageR = rangeStageR / (2 * avgStageR);
                value.Add(nonuStageR);
                AddParaToReport("%NonU(StageR)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.StageRz);
                AddParaToReport("StageRz", value, list);
                var StageRz = resultVale.Select(x => x.StageRz).ToList();
                var maxStageRz = StageRz.Max();
                value.Add(maxStageRz);
                AddParaToReport("Max(StageRz)", value, list);
                var minStageRz = StageRz.Min();
                value.Add(minStageRz);
                AddParaToReport("MIN(StageRz)", value, list);
                var avgStageRz = StageRz.Average();
                value.Add(avgStageRz);
                AddParaToReport("Mean(StageRz)", value, list);
                var rangeStageRz = maxStageRz - minStageRz;
                value.Add(rangeStageRz);
                AddParaToReport("Range(StageRz)", value, list);
                var stdStageRz = MathLib.CalculateStdDev(StageRz);
                value.Add(stdStageRz);
                AddParaToReport("StdD(StageRz)", value, list);
                var StageRzpct = stdStageRz / avgStageRz;
                value.Add(StageRzpct);
                AddParaToReport("%StdD(StageRz)", value, list);
                var nonuStageRz = rangeStageRz / (2 * avgStageRz);
                value.Add(nonuStageRz);
                AddParaToReport("%NonU(StageRz)", value, list);

                // StageCenterX and StageCenterY follow, then StageX and StageY, each with its
                // derived items.
                foreach (var item in resultVale)
                    value.Add(item.StageCenterX);
                AddParaToReport("StageCenterX", value, list);
                var StageCenterX = resultVale.Select(x => x.StageCenterX).ToList();
                var maxStageCenterX = StageCenterX.Max();
                value.Add(maxStageCenterX);
                AddParaToReport("Max(StageCenterX)", value, list);
                var minStageCenterX = StageCenterX.Min();
                value.Add(minStageCenterX);
                AddParaToReport("MIN(StageCenterX)", value, list);
                var avgStageCenterX = StageCenterX.Average();
                value.Add(avgStageCenterX);
                AddParaToReport("Mean(StageCenterX)", value, list);
                var rangeStageCenterX = maxStageCenterX - minStageCenterX;
                value.Add(rangeStageCenterX);
                AddParaToReport("Range(StageCenterX)", value, list);
                var stdStageCenterX = MathLib.CalculateStdDev(StageCenterX);
                value.Add(stdStageCenterX);
                AddParaToReport("StdD(StageCenterX)", value, list);
                var StageCenterXpct = stdStageCenterX / avgStageCenterX;
                value.Add(StageCenterXpct);
                AddParaToReport("%StdD(StageCenterX)", value, list);
                var nonuStageCenterX = rangeStageCenterX / (2 * avgStageCenterX);
                value.Add(nonuStageCenterX);
                AddParaToReport("%NonU(StageCenterX)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.StageCenterY);
                AddParaToReport("StageCenterY", value, list);
                var StageCenterY = resultVale.Select(x => x.StageCenterY).ToList();
                var maxStageCenterY = StageCenterY.Max();
                value.Add(maxStageCenterY);
                AddParaToReport("Max(StageCenterY)", value, list);
                var minStageCenterY = StageCenterY.Min();
                value.Add(minStageCenterY);
                AddParaToReport("MIN(StageCenterY)", value, list);
                var avgStageCenterY = StageCenterY.Average();
                value.Add(avgStageCenterY);
                AddParaToReport("Mean(StageCenterY)", value, list);
                var rangeStageCenterY = maxStageCenterY - minStageCenterY;
                value.Add(rangeStageCenterY);
                AddParaToReport("Range(StageCenterY)", value, list);
                var stdStageCenterY = MathLib.CalculateStdDev(StageCenterY);
                value.Add(stdStageCenterY);
                AddParaToReport("StdD(StageCenterY)", value, list);
                var StageCenterYpct = stdStageCenterY / avgStageCenterY;
                value.Add(StageCenterYpct);
                AddParaToReport("%StdD(StageCenterY)", value, list);
                var nonuStageCenterY = rangeStageCenterY / (2 * avgStageCenterY);
                value.Add(nonuStageCenterY);
                AddParaToReport("%NonU(StageCenterY)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.StageX);
                AddParaToReport("StageX", value, list);
                var StageX = resultVale.Select(x => x.StageX).ToList();
                var maxStageX = StageX.Max();
                value.Add(maxStageX);
                AddParaToReport("Max(StageX)", value, list);
                var minStageX = StageX.Min();
                value.Add(minStageX);
                AddParaToReport("MIN(StageX)", value, list);
                var avgStageX = StageX.Average();
                value.Add(avgStageX);
                AddParaToReport("Mean(StageX)", value, list);
                var rangeStageX = maxStageX - minStageX;
                value.Add(rangeStageX);
                AddParaToReport("Range(StageX)", value, list);
                var stdStageX = MathLib.CalculateStdDev(StageX);
                value.Add(stdStageX);
                AddParaToReport("StdD(StageX)", value, list);
                var StageXpct = stdStageX / avgStageX;
                value.Add(StageXpct);
                AddParaToReport("%StdD(StageX)", value, list);
                var nonuStageX = rangeStageX / (2 * avgStageX);
                value.Add(nonuStageX);
                AddParaToReport("%NonU(StageX)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.StageY);
                AddParaToReport("StageY", value, list);
                var StageY = resultVale.Select(x => x.StageY).ToList();
                var maxStageY = StageY.Max();
                value.Add(maxStageY);
                AddParaToReport("Max(StageY)", value, list);
                var minStageY = StageY.Min();
                value.Add(minStageY);
                AddParaToReport("MIN(StageY)", value, list);
                var avgStageY = StageY.Average();
                value.Add(avgStageY);
                AddParaToReport("Mean(StageY)", value, list);
                var rangeStageY = maxStageY - minStageY;
                value.Add(rangeStageY);
                AddParaToReport("Range(StageY)", value, list);
                var stdStageY = MathLib.CalculateStdDev(StageY);
                value.Add(stdStageY);
                AddParaToReport("StdD(StageY)", value, list);
                var StageYpct = stdStageY / avgStageY;
                value.Add(StageYpct);
                AddParaToReport("%StdD(StageY)", value, list);
                var nonuStageY = rangeStageY / (2 * avgStageY);
                value.Add(nonuStageY);
                AddParaToReport("%NonU(StageY)", value, list);

                // FS and ZFS are sent under their own property names here, unlike the film report,
                // which sends ZFS data as FLSZ.
                foreach (var item in resultVale)
                    value.Add(item.FS);
                AddParaToReport("FS", value, list);
                var FS = resultVale.Select(x => x.FS).ToList();
                var maxFS = FS.Max();
                value.Add(maxFS);
                AddParaToReport("Max(FS)", value, list);
                var minFS = FS.Min();
                value.Add(minFS);
                AddParaToReport("MIN(FS)", value, list);
                var avgFS = FS.Average();
                value.Add(avgFS);
                AddParaToReport("Mean(FS)", value, list);
                var rangeFS = maxFS - minFS;
                value.Add(rangeFS);
                AddParaToReport("Range(FS)", value, list);
                var stdFS = MathLib.CalculateStdDev(FS);
                value.Add(stdFS);
                AddParaToReport("StdD(FS)", value, list);
                var FSpct = stdFS / avgFS;
                value.Add(FSpct);
                AddParaToReport("%StdD(FS)", value, list);
                var nonuFS = rangeFS / (2 * avgFS);
                value.Add(nonuFS);
                AddParaToReport("%NonU(FS)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.ZFS);
                AddParaToReport("ZFS", value, list);
                var ZFS = resultVale.Select(x => x.ZFS).ToList();
                var maxZFS = ZFS.Max();
                value.Add(maxZFS);
                AddParaToReport("Max(ZFS)", value, list);
                var minZFS = ZFS.Min();
                value.Add(minZFS);
                AddParaToReport("MIN(ZFS)", value, list);
                var avgZFS = ZFS.Average();
                value.Add(avgZFS);
                AddParaToReport("Mean(ZFS)", value, list);
                var rangeZFS = maxZFS - minZFS;
                value.Add(rangeZFS);
                AddParaToReport("Range(ZFS)", value, list);
                var stdZFS = MathLib.CalculateStdDev(ZFS);
                value.Add(stdZFS);
                AddParaToReport("StdD(ZFS)", value, list);
                var Zpct = stdZFS / avgZFS;
                value.Add(Zpct);
                AddParaToReport("%StdD(ZFS)", value, list);
                var nonuZ = rangeZFS / (2 * avgZFS);
                value.Add(nonuZ);
                AddParaToReport("%NonU(ZFS)", value, list);

                // The FS_COR property is sent under the label FS_Cor.
                foreach (var item in resultVale)
                    value.Add(item.FS_COR);
                AddParaToReport("FS_Cor", value, list);
                var FS_Cor = resultVale.Select(x => x.FS_COR).ToList();
                var maxFS_Cor = FS_Cor.Max();
                value.Add(maxFS_Cor);
                AddParaToReport("Max(FS_Cor)", value, list);
                var minFS_Cor = FS_Cor.Min();
                value.Add(minFS_Cor);
                AddParaToReport("MIN(FS_Cor)", value, list);
                var avgFS_Cor = FS_Cor.Average();
                value.Add(avgFS_Cor);
                AddParaToReport("Mean(FS_Cor)", value, list);
                var rangeFS_Cor = maxFS_Cor - minFS_Cor;
                value.Add(rangeFS_Cor);
                AddParaToReport("Range(FS_Cor)", value, list);
                var stdFS_Cor = MathLib.CalculateStdDev(FS_Cor);
                value.Add(stdFS_Cor);
                AddParaToReport("StdD(FS_Cor)", value, list);
                var FS_Corpct = stdFS_Cor / avgFS_Cor;
                value.Add(FS_Corpct);
                AddParaToReport("%StdD(FS_Cor)", value, list);
                var nonuFS_Cor = rangeFS_Cor / (2 * avgFS_Cor);
                value.Add(nonuFS_Cor);
                AddParaToReport("%NonU(FS_Cor)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.Bow);
                AddParaToReport("Bow", value, list);
                var Bow = resultVale.Select(x => x.Bow).ToList();
                var maxBow = Bow.Max();
                value.Add(maxBow);
                AddParaToReport("Max(Bow)", value, list);
                var minBow = Bow.Min();
                value.Add(minBow);
                AddParaToReport("MIN(Bow)", value, list);
                var avgBow = Bow.Average();
                value.Add(avgBow);
                AddParaToReport("Mean(Bow)", value, list);
                var rangeBow = maxBow - minBow;
                value.Add(rangeBow);
                AddParaToReport("Range(Bow)", value, list);
                var stdBow = MathLib.CalculateStdDev(Bow);
                value.Add(stdBow);
                AddParaToReport("StdD(Bow)", value, list);
                var Bowpct = stdBow / avgBow;
                value.Add(Bowpct);
                AddParaToReport("%StdD(Bow)", value, list);
                var nonuBow = rangeBow / (2 * avgBow);
                value.Add(nonuBow);
                AddParaToReport("%NonU(Bow)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.Radius);
                AddParaToReport("Radius", value, list);
                var Radius = resultVale.Select(x => x.Radius).ToList();
                var maxRadius = Radius.Max();
                value.Add(maxRadius);
                AddParaToReport("Max(Radius)", value, list);
                var minRadius = Radius.Min();
                value.Add(minRadius);
                AddParaToReport("MIN(Radius)", value, list);
                var avgRadius = Radius.Average();
                value.Add(avgRadius);
                AddParaToReport("Mean(Radius)", value, list);
                var rangeRadius = maxRadius - minRadius;
                value.Add(rangeRadius);
                AddParaToReport("Range(Radius)", value, list);
                var stdRadius = MathLib.CalculateStdDev(Radius);
                value.Add(stdRadius);
                AddParaToReport("StdD(Radius)", value, list);
                var Radiuspct = stdRadius / avgRadius;
                value.Add(Radiuspct);
                AddParaToReport("%StdD(Radius)", value, list);
                var nonuRadius = rangeRadius / (2 * avgRadius);
                value.Add(nonuRadius);
                AddParaToReport("%NonU(Radius)", value, list);

                // GOF keeps the label GOF in this report, not NGOF.
                foreach (var item in resultVale)
                    value.Add(item.GOF);
                AddParaToReport("GOF", value, list);
                var GOF = resultVale.Select(x => x.GOF).ToList();
                var maxGOF = GOF.Max();
                value.Add(maxGOF);
                AddParaToReport("Max(GOF)", value, list);
                var minGOF = GOF.Min();
                value.Add(minGOF);
                AddParaToReport("MIN(GOF)", value, list);
                var avgGOF = GOF.Average();
                value.Add(avgGOF);
                AddParaToReport("Mean(GOF)", value, list);
                var rangeGOF = maxGOF - minGOF;
                value.Add(rangeGOF);
                AddParaToReport("Range(GOF)", value, list);
                var stdGOF = MathLib.CalculateStdDev(GOF);
                value.Add(stdGOF);
                AddParaToReport("StdD(GOF)", value, list);
                var GOFpct = stdGOF / avgGOF;
                value.Add(GOFpct);
                AddParaToReport("%StdD(GOF)", value, list);
                var nonuGOF = rangeGOF / (2 * avgGOF);
                value.Add(nonuGOF);
                AddParaToReport("%NonU(GOF)", value, list);

            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, and the columns completed so far are
                // returned.
                TALTALOR.Common.Logging.Log.WriteIfEnabled(LogCategory.ERROR, "HostReport", "Host report send error, message = " + ex.Message + ", location =" + ex.StackTrace);
            }

            var lValue = new LValue(list);
            return lValue;
        }

        /// <summary>
        /// Stress report built from rows passed in by the caller. The columns run Seq, PointX
        /// through FS, Pre_FS, ZFS, FS_COR, Bow, Radius and GOF, then PreBow, PreRadius, PostBow,
        /// PostRadius, GlobalStress and LocalStress. Some are relabelled: Pre_FS is sent as PreFS,
        /// Bow as DifferBow and Radius as DifferRadius.
        /// </summary>
        public LValue ToStressReport(List<StressResult> resultVale, MachineSeries StageType)
        {
            var list = new List<LValue>();

            var value = new List<object>();
            mStageType = StageType;
            try
            {
                value.Add(Global.DVMap["WaferID"].Value);

                AddParaToReport("WaferID", value, list);

                value.Add(Global.DVMap["LotID"].Value);
                AddParaToReport("LotID", value, list);
                // TotalPoint counts the rows given.
                value.Add(resultVale.Count);
                AddParaToReport("TotalPoint", value, list);

                foreach (var item in resultVale)
                    value.Add(item.Seq);
                AddParaToReport("Sequence", value, list);

                foreach (var item in resultVale)
                    value.Add(item.PointX);
                AddParaToReport("PointX", value, list);

                // The columns from PointX through StageY match the bow report in label and order.
                var pointX = resultVale.Select(x => x.PointX).ToList();
                var maxposiX = pointX.Max();
                value.Add(maxposiX);
                AddParaToReport("Max(PointX)", value, list);
                var minposiX = pointX.Min();
                value.Add(minposiX);
                AddParaToReport("MIN(PointX)", value, list);
                var avgposiX = pointX.Average();
                value.Add(avgposiX);
                AddParaToReport("Mean(PointX)", value, list);
                var rangeposiX = maxposiX - minposiX;
                value.Add(rangeposiX);
                AddParaToReport("Range(PointX)", value, list);
                var stdposiX = MathLib.CalculateStdDev(pointX);
                value.Add(stdposiX);
                AddParaToReport("StdD(PointX)", value, list);
                var StdposiXpct = stdposiX / avgposiX;
                value.Add(StdposiXpct);
                AddParaToReport("%StdD(PointX)", value, list);
                var nonuposiX = rangeposiX / (2 * avgposiX);
                value.Add(nonuposiX);
                AddParaToReport("%NonU(PointX)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.PointY);
                AddParaToReport("PointY", value, list);
                var pointY = resultVale.Select(x => x.PointY).ToList();
                var maxposiY = pointY.Max();
                value.Add(maxposiY);
                AddParaToReport("Max(PointY)", value, list);
                var minposiY = pointY.Min();
                value.Add(minposiY);
                AddParaToReport("MIN(PointY)", value, list);
                var avgposiY = pointY.Average();
                value.Add(avgposiY);
                AddParaToReport("Mean(PointY)", value, list);
                var rangeposiY = maxposiY - minposiY;
                value.Add(rangeposiY);
                AddParaToReport("Range(PointY)", value, list);
                var stdposiY = MathLib.CalculateStdDev(pointY);
                value.Add(stdposiY);
                AddParaToReport("StdD(PointY)", value, list);
                var StdposiYpct = stdposiY / avgposiY;
                value.Add(StdposiYpct);
                AddParaToReport("%StdD(PointY)", value, list);
                var nonuposiY = rangeposiY / (2 * avgposiY);
                value.Add(nonuposiY);
                AddParaToReport("%NonU(PointY)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.StageR);
                AddParaToReport("StageR", value, list);
                var StageR = resultVale.Select(x => x.StageR).ToList();
                var maxStageR = StageR.Max();
                value.Add(maxStageR);
                AddParaToReport("Max(StageR)", value, list);
                var minStageR = StageR.Min();
                value.Add(minStageR);
                AddParaToReport("MIN(StageR)", value, list);
                var avgStageR = StageR.Average();
                value.Add(avgStageR);
                AddParaToReport("Mean(StageR)", value, list);
                var rangeStageR = maxStageR - minStageR;
                value.Add(rangeStageR);
                AddParaToReport("Range(StageR)", value, list);
                var stdStageR = MathLib.CalculateStdDev(StageR);
                value.Add(stdStageR);
                AddParaToReport("StdD(StageR)", value, list);
                var StageRpct = stdStageR / avgStageR;
                value.Add(StageRpct);
                AddParaToReport("%StdD(StageR)", value, list);
                var nonuStageR = rangeStageR / (2 * avgStageR);
                value.Add(nonuStageR);
                AddParaToReport("%NonU(StageR)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.StageRz);
                AddParaToReport("StageRz", value, list);
                var StageRz = resultVale.Select(x => x.StageRz).ToList();
                var maxStageRz = StageRz.Max();
                value.Add(maxStageRz);
                AddParaToReport("Max(StageRz)", value, list);
                var minStageRz = StageRz.Min();
                value.Add(minStageRz);
                AddParaToReport("MIN(StageRz)", value, list);
                var avgStageRz = StageRz.Average();
                value.Add(avgStageRz);
                AddParaToReport("Mean(StageRz)", value, list);
                var rangeStageRz = maxStageRz - minStageRz;
                value.Add(rangeStageRz);
                AddParaToReport("Range(StageRz)", value, list);
                var stdStageRz = MathLib.CalculateStdDev(StageRz);
                value.Add(stdStageRz);
                AddParaToReport("StdD(StageRz)", value, list);
                var StageRzpct = stdStageRz / avgStageRz;
                value.Add(StageRzpct);
                AddParaToReport("%StdD(StageRz)", value, list);
                var nonuStageRz = rangeStageRz / (2 * avgStageRz);
                value.Add(nonuStageRz);
                AddParaToReport("%NonU(StageRz)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.StageCenterX);
                AddParaToReport("StageCenterX", value, list);
                var StageCenterX = resultVale.Select(x => x.StageCenterX).ToList();
                var maxStageCenterX = StageCenterX.Max();
                value.Add(maxStageCenterX);
                AddParaToReport("Max(StageCenterX)", value, list);
                var minStageCenterX = StageCenterX.Min();
                value.Add(minStageCenterX);
                AddParaToReport("MIN(StageCenterX)", value, list);
                var avgStageCenterX = StageCenterX.Average();
                value.Add(avgStageCenterX);
                AddParaToReport("Mean(StageCenterX)", value, list);
                var rangeStageCenterX = maxStageCenterX - minStageCenterX;
                value.Add(rangeStageCenterX);
                AddParaToReport("Range(StageCenterX)", value, list);
                var stdStageCenterX = MathLib.CalculateStdDev(StageCenterX);
                value.Add(stdStageCenterX);
                AddParaToReport("StdD(StageCenterX)", value, list);
                var StageCenterXpct = stdStageCenterX / avgStageCenterX;
                value.Add(StageCenterXpct);
                AddParaToReport("%StdD(StageCenterX)", value, list);
                var nonuStageCenterX = rangeStageCenterX / (2 * avgStageCenterX);
                value.Add(nonuStageCenterX);
                AddParaToReport("%NonU(StageCenterX)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.StageCenterY);
                AddParaToReport("StageCenterY", value, list);
                var StageCenterY = resultVale.Select(x => x.StageCenterY).ToList();
                var maxStageCenterY = StageCenterY.Max();
                value.Add(maxStageCenterY);
                AddParaToReport("Max(StageCenterY)", value, list);
                var minStageCenterY = StageCenterY.Min();
                value.Add(minStageCenterY);
                AddParaToReport("MIN(StageCenterY)", value, list);
                var avgStageCenterY = StageCenterY.Average();
                value.Add(avgStageCenterY);
                AddParaToReport("Mean(StageCenterY)", value, list);
                var rangeStageCenterY = maxStageCenterY - minStageCenterY;
                value.Add(rangeStageCenterY);
                AddParaToReport("Range(StageCenterY)", value, list);
                var stdStageCenterY = MathLib.CalculateStdDev(StageCenterY);
                value.Add(stdStageCenterY);
                AddParaToReport("StdD(StageCenterY)", value, list);
                var StageCenterYpct = stdStageCenterY / avgStageCenterY;
                value.Add(StageCenterYpct);
                AddParaToReport("%StdD(StageCenterY)", value, list);
                var nonuStageCenterY = rangeStageCenterY / (2 * avgStageCenterY);
                value.Add(nonuStageCenterY);
                AddParaToReport("%NonU(StageCenterY)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.StageX);
                AddParaToReport("StageX", value, list);
                var StageX = resultVale.Select(x => x.StageX).ToList();
                var maxStageX = StageX.Max();
                value.Add(maxStageX);
                AddParaToReport("Max(StageX)", value, list);
                var minStageX = StageX.Min();
                value.Add(minStageX);
                AddParaToReport("MIN(StageX)", value, list);
                var avgStageX = StageX.Average();
                value.Add(avgStageX);
                AddParaToReport("Mean(StageX)", value, list);
                var rangeStageX = maxStageX - minStageX;
                value.Add(rangeStageX);
                AddParaToReport("Range(StageX)", value, list);
                var stdStageX = MathLib.CalculateStdDev(StageX);
                value.Add(stdStageX);
                AddParaToReport("StdD(StageX)", value, list);
                var StageXpct = stdStageX / avgStageX;
                value.Add(StageXpct);
                AddParaToReport("%StdD(StageX)", value, list);
                var nonuStageX = rangeStageX / (2 * avgStageX);
                value.Add(nonuStageX);
                AddParaToReport("%NonU(StageX)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.StageY);
                AddParaToReport("StageY", value, list);
                var StageY = resultVale.Select(x => x.StageY).ToList();
                var maxStageY = StageY.Max();
                value.Add(maxStageY);
                AddParaToReport("Max(StageY)", value, list);
                var minStageY = StageY.Min();
                value.Add(minStageY);
                AddParaToReport("MIN(StageY)", value, list);
                var avgStageY = StageY.Average();
                value.Add(avgStageY);
                AddParaToReport("Mean(StageY)", value, list);
                var rangeStageY = maxStageY - minStageY;
                value.Add(rangeStageY);
                AddParaToReport("Range(StageY)", value, list);
                var stdStageY = MathLib.CalculateStdDev(StageY);
                value.Add(stdStageY);
                AddParaToReport("StdD(StageY)", value, list);
                var StageYpct = stdStageY / avgStageY;
                value.Add(StageYpct);
                AddParaToReport("%StdD(StageY)", value, list);
                var nonuStageY = rangeStageY / (2 * avgStageY);
                value.Add(nonuStageY);
                AddParaToReport("%NonU(StageY)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.FS);
                AddParaToReport("FS", value, list);
                var FS = resultVale.Select(x => x.FS).ToList();
                var maxFS = FS.Max();
                value.Add(maxFS);
                AddParaToReport("Max(FS)", value, list);
                var minFS = FS.Min();
                value.Add(minFS);
                AddParaToReport("MIN(FS)", value, list);
                var avgFS = FS.Average();
                value.Add(avgFS);
                AddParaToReport("Mean(FS)", value, list);
                var rangeFS = maxFS - minFS;
                value.Add(rangeFS);
                AddParaToReport("Range(FS)", value, list);
                var stdFS = MathLib.CalculateStdDev(FS);
                value.Add(stdFS);
                AddParaToReport("StdD(FS)", value, list);
                var FSpct = stdFS / avgFS;
                value.Add(FSpct);
                AddParaToReport("%StdD(FS)", value, list);
                var nonuFS = rangeFS / (2 * avgFS);
                value.Add(nonuFS);
                AddParaToReport("%NonU(FS)", value, list);

                // Pre_FS is sent as PreFS and sits between FS and ZFS, so the ZFS and later
                // columns shift one place against the bow report.
                foreach (var item in resultVale)
                    value.Add(item.Pre_FS);
                AddParaToReport("PreFS", value, list);

                var PreFS = resultVale.Select(x => x.Pre_FS).ToList();
                var maxPreFS = PreFS.Max();
                value.Add(maxPreFS);
                AddParaToReport("Max(PreFS)", value, list);
                var minPreFS = PreFS.Min();
                value.Add(minPreFS);
                AddParaToReport("MIN(PreFS)", value, list);
                var avgPreFS = PreFS.Average();
                value.Add(avgPreFS);
                AddParaToReport("Mean(PreFS)", value, list);
                var rangePreFS = maxPreFS - minPreFS;
                value.Add(rangePreFS);
                AddParaToReport("Range(PreFS)", value, list);
                var stdPreFS = MathLib.CalculateStdDev(PreFS);
                value.Add(stdPreFS);
                AddParaToReport("StdD(PreFS)", value, list);
                var PreFSpct = stdPreFS / avgPreFS;
                value.Add(PreFSpct);
                AddParaToReport("%StdD(PreFS)", value, list);
                var nonuPreFS = rangePreFS / (2 * avgPreFS);
                value.Add(nonuPreFS);
                AddParaToReport("%NonU(PreFS)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.ZFS);
                AddParaToReport("ZFS", value, list);
                var ZFS = resultVale.Select(x => x.ZFS).ToList();
                var maxZFS = ZFS.Max();
                value.Add(maxZFS);
                AddParaToReport("Max(ZFS)", value, list);
                var minZFS = ZFS.Min();
                value.Add(minZFS);
                AddParaToReport("MIN(ZFS)", value, list);
                var avgZFS = ZFS.Average();
                value.Add(avgZFS);
                AddParaToReport("Mean(ZFS)", value, list);
                var rangeZFS = maxZFS - minZFS;
                value.Add(rangeZFS);
                AddParaToReport("Range(ZFS)", value, list);
                var stdZFS = MathLib.CalculateStdDev(ZFS);
                value.Add(stdZFS);
                AddParaToReport("StdD(ZFS)", value, list);
                var Zpct = stdZFS / avgZFS;
                value.Add(Zpct);
                AddParaToReport("%StdD(ZFS)", value, list);
                var nonuZ = rangeZFS / (2 * avgZFS);
                value.Add(nonuZ);
                AddParaToReport("%NonU(ZFS)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.FS_COR);
                AddParaToReport("FS_Cor", value, list);
                var FS_Cor = resultVale.Select(x => x.FS_COR).ToList();
                var maxFS_Cor = FS_Cor.Max();
                value.Add(maxFS_Cor);
                AddParaToReport("Max(FS_Cor)", value, list);
                var minFS_Cor = FS_Cor.Min();
                value.Add(minFS_Cor);
                AddParaToReport("MIN(FS_Cor)", value, list);
                var avgFS_Cor = FS_Cor.Average();
                value.Add(avgFS_Cor);
                AddParaToReport("Mean(FS_Cor)", value, list);
                var rangeFS_Cor = maxFS_Cor - minFS_Cor;
                value.Add(rangeFS_Cor);
                AddParaToReport("Range(FS_Cor)", value, list);
                var stdFS_Cor = MathLib.CalculateStdDev(FS_Cor);
                value.Add(stdFS_Cor);
                AddParaToReport("StdD(FS_Cor)", value, list);
                var FS_Corpct = stdFS_Cor / avgFS_Cor;
                value.Add(FS_Corpct);
                AddParaToReport("%StdD(FS_Cor)", value, list);
                var nonuFS_Cor = rangeFS_Cor / (2 * avgFS_Cor);
                value.Add(nonuFS_Cor);
                AddParaToReport("%NonU(FS_Cor)", value, list);

                // The row's Bow value is labelled DifferBow here; the bow report sends the same
                // property as Bow.
                foreach (var item in resultVale)
                    value.Add(item.Bow);
                AddParaToReport("DifferBow", value, list);
                var DifferBow = resultVale.Select(x => x.Bow).ToList();
                var maxDifferBow = DifferBow.Max();
                value.Add(maxDifferBow);
                AddParaToReport("Max(DifferBow)", value, list);
                var minDifferBow = DifferBow.Min();
                value.Add(minDifferBow);
                AddParaToReport("MIN(DifferBow)", value, list);
                var avgDifferBow = DifferBow.Average();
                value.Add(avgDifferBow);
                AddParaToReport("Mean(DifferBow)", value, list);
                var rangeDifferBow = maxDifferBow - minDifferBow;
                value.Add(rangeDifferBow);
                AddParaToReport("Range(DifferBow)", value, list);
                var stdDifferBow = MathLib.CalculateStdDev(DifferBow);
                value.Add(stdDifferBow);
                AddParaToReport("StdD(DifferBow)", value, list);
                var DifferBowpct = stdDifferBow / avgDifferBow;
                value.Add(DifferBowpct);
                AddParaToReport("%StdD(DifferBow)", value, list);
                var nonuDifferBow = rangeDifferBow / (2 * avgDifferBow);
                value.Add(nonuDifferBow);
                AddParaToReport("%NonU(DifferBow)", value, list);

                // Radius likewise becomes DifferRadius.
                foreach (var item in resultVale)
                    value.Add(item.Radius);
                AddParaToReport("DifferRadius", value, list);
                var DifferRadius = resultVale.Select(x => x.Radius).ToList();
                var maxDifferRadius = DifferRadius.Max();
                value.Add(maxDifferRadius);
                AddParaToReport("Max(DifferRadius)", value, list);
                var minDifferRadius = DifferRadius.Min();
                value.Add(minDifferRadius);
                AddParaToReport("MIN(DifferRadius)", value, list);
                var avgDifferRadius = DifferRadius.Average();
                value.Add(avgDifferRadius);
                AddParaToReport("Mean(DifferRadius)", value, list);
                var rangeDifferRadius = maxDifferRadius - minDifferRadius;
                value.Add(rangeDifferRadius);
                AddParaToReport("Range(DifferRadius)", value, list);
                var stdDifferRadius = MathLib.CalculateStdDev(DifferRadius);
                value.Add(stdDifferRadius);
                AddParaToReport("StdD(DifferRadius)", value, list);
                var DifferRadiuspct = stdDifferRadius / avgDifferRadius;
                value.Add(DifferRadiuspct);
                AddParaToReport("%StdD(DifferRadius)", value, list);
                var nonuDifferRadius = rangeDifferRadius / (2 * avgDifferRadius);
                value.Add(nonuDifferRadius);
                AddParaToReport("%NonU(DifferRadius)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.GOF);
                AddParaToReport("GOF", value, list);
                var GOF = resultVale.Select(x => x.GOF).ToList();
                var maxGOF = GOF.Max();
                value.Add(maxGOF);
                AddParaToReport("Max(GOF)", value, list);
                var minGOF = GOF.Min();
                value.Add(minGOF);
                AddParaToReport("MIN(GOF)", value, list);
                var avgGOF = GOF.Average();
                value.Add(avgGOF);
                AddParaToReport("Mean(GOF)", value, list);
                var rangeGOF = maxGOF - minGOF;
                value.Add(rangeGOF);
                AddParaToReport("Range(GOF)", value, list);
                var stdGOF = MathLib.CalculateStdDev(GOF);
                value.Add(stdGOF);
                AddParaToReport("StdD(GOF)", value, list);
                var GOFpct = stdGOF / avgGOF;
                value.Add(GOFpct);
                AddParaToReport("%StdD(GOF)", value, list);
                var nonuGOF = rangeGOF / (2 * avgGOF);
                value.Add(nonuGOF);
                AddParaToReport("%NonU(GOF)", value, list);


                // PreBow, PreRadius, PostBow and PostRadius each get raw values and the seven
                // derived items, in that order.
                foreach (var item in resultVale)
                    value.Add(item.PreBow);
                AddParaToReport("PreBow", value, list);

                var PreBow = resultVale.Select(x => x.PreBow).ToList();
                var maxPreBow = PreBow.Max();
                value.Add(maxPreBow);
                AddParaToReport("Max(PreBow)", value, list);
                var minPreBow = PreBow.Min();
                value.Add(minPreBow);
                AddParaToReport("MIN(PreBow)", value, list);
                var avgPreBow = PreBow.Average();
                value.Add(avgPreBow);
                AddParaToReport("Mean(PreBow)", value, list);
                var rangePreBow = maxPreBow - minPreBow;
                value.Add(rangePreBow);
                AddParaToReport("Range(PreBow)", value, list);
                var stdPreBow = MathLib.CalculateStdDev(PreBow);
                value.Add(stdPreBow);
                AddParaToReport("StdD(PreBow)", value, list);
                var PreBowpct = stdPreBow / avgPreBow;
                value.Add(PreBowpct);
                AddParaToReport("%StdD(PreBow)", value, list);
                var nonuPreBow = rangePreBow / (2 * avgPreBow);
                value.Add(nonuPreBow);
                AddParaToReport("%NonU(PreBow)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.PreRadius);
                AddParaToReport("PreRadius", value, list);

                var PreRadius = resultVale.Select(x => x.PreRadius).ToList();
                var maxPreRadius = PreRadius.Max();
                value.Add(maxPreRadius);
                AddParaToReport("Max(PreRadius)", value, list);
                var minPreRadius = PreRadius.Min();
                value.Add(minPreRadius);
                AddParaToReport("MIN(PreRadius)", value, list);
                var avgPreRadius = PreRadius.Average();
                value.Add(avgPreRadius);
                AddParaToReport("Mean(PreRadius)", value, list);
                var rangePreRadius = maxPreRadius - minPreRadius;
                value.Add(rangePreRadius);
                AddParaToReport("Range(PreRadius)", value, list);
                var stdPreRadius = MathLib.CalculateStdDev(PreRadius);
                value.Add(stdPreRadius);
                AddParaToReport("StdD(PreRadius)", value, list);
                var PreRadiuspc = stdPreRadius / avgPreRadius;
                value.Add(PreRadiuspc);
                AddParaToReport("%StdD(PreRadius)", value, list);
                var nonuPreRadius = rangePreRadius / (2 * avgPreRadius);
                value.Add(nonuPreRadius);
                AddParaToReport("%NonU(PreRadius)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.PostBow);
                AddParaToReport("PostBow", value, list);

                var PostBow = resultVale.Select(x => x.PostBow).ToList();
                var maxPostBow = PostBow.Max();
                value.Add(maxPostBow);
                AddParaToReport("Max(PostBow)", value, list);
                var minPostBow = PostBow.Min();
                value.Add(minPostBow);
                AddParaToReport("MIN(PostBow)", value, list);
                var avgPostBow = PostBow.Average();
                value.Add(avgPostBow);
                AddParaToReport("Mean(PostBow)", value, list);
                var rangePostBow = maxPostBow - minPostBow;
                value.Add(rangePostBow);
                AddParaToReport("Range(PostBow)", value, list);
                var stdPostBow = MathLib.CalculateStdDev(PostBow);
                value.Add(stdPostBow);
                AddParaToReport("StdD(PostBow)", value, list);
                var PostBowpct = stdPostBow / avgPostBow;
                value.Add(PostBowpct);
                AddParaToReport("%StdD(PostBow)", value, list);
                var nonuPostBow = rangePostBow / (2 * avgPostBow);
                value.Add(nonuPostBow);
                AddParaToReport("%NonU(PostBow)", value, list);

                foreach (var item in resultVale)
                    value.Add(item.PostRadius);
                AddParaToReport("PostRadius", value, list);

                var PostRadius = resultVale.Select(x => x.PostRadius).ToList();
                var maxPostRadius = PostRadius.Max();
                value.Add(maxPostRadius);
                AddParaToReport("Max(PostRadius)", value, list);
                var minPostRadius = PostRadius.Min();
                value.Add(minPostRadius);
                AddParaToReport("MIN(PostRadius)", value, list);
                var avgPostRadius = PostRadius.Average();
                value.Add(avgPostRadius);
                AddParaToReport("Mean(PostRadius)", value, list);
                var rangePostRadius = maxPostRadius - minPostRadius;
                value.Add(rangePostRadius);
                AddParaToReport("Range(PostRadius)", value, list);
                var stdPostRadius = MathLib.CalculateStdDev(PostRadius);
                value.Add(stdPostRadius);
                AddParaToReport("StdD(PostRadius)", value, list);
                var PostRadiuspc = stdPostRadius / avgPostRadius;
                value.Add(PostRadiuspc);
                AddParaToReport("%StdD(PostRadius)", value, list);
                var nonuPostRadius = rangePostRadius / (2 * avgPostRadius);
                value.Add(nonuPostRadius);
                AddParaToReport("%NonU(PostRadius)", value, list);


                foreach (var item in resultVale)
                    value.Add(item.GlobalStress);
                AddParaToReport("GlobalStress", value, list);

                var GlobalStress = resultVale.Select(x => x.GlobalStress).ToList();
                var maxGlobalStress = GlobalStress.Max();
                value.Add(maxGlobalStress);
                AddParaToReport("Max(GlobalStress)", value, list);
                var minGlobalStress = GlobalStress.Min();
                value.Add(minGlobalStress);
                AddParaToReport("MIN(GlobalStress)", value, list);
                var avgGlobalStress = GlobalStress.Average();
                value.Add(avgGlobalStress);
                AddParaToReport("Mean(GlobalStress)", value, list);
                var rangeGlobalStress = maxGlobalStress - minGlobalStress;
                value.Add(rangeGlobalStress);
                AddParaToReport("Range(GlobalStress)", value, list);
                var stdGlobalStress = MathLib.CalculateStdDev(GlobalStress);
                value.Add(stdGlobalStress);
                AddParaToReport("StdD(GlobalStress)", value, list);
                var GlobalStresspc = stdGlobalStress / avgGlobalStress;
                value.Add(GlobalStresspc);
                AddParaToReport("%StdD(GlobalStress)", value, list);
                var nonuGlobalStress = rangeGlobalStress / (2 * avgGlobalStress);
                value.Add(nonuGlobalStress);
                AddParaToReport("%NonU(GlobalStress)", value, list);


                // Under LONGEN, LocalStress and every derived label containing it hold both an
                // uppercase L and an uppercase S. AddParaInfo therefore appends Angstrom, the
                // label and summary values to each of them, while GlobalStress, with a lowercase l
                // only, gets nothing appended.
                foreach (var item in resultVale)
                    value.Add(item.LocalStress);
                AddParaToReport("LocalStress", value, list);

                var LocalStress = resultVale.Select(x => x.LocalStress).ToList();
                var maxLocalStress = LocalStress.Max();
                value.Add(maxLocalStress);
                AddParaToReport("Max(LocalStress)", value, list);
                var minLocalStress = LocalStress.Min();
                value.Add(minLocalStress);
                AddParaToReport("MIN(LocalStress)", value, list);
                var avgLocalStress = LocalStress.Average();
                value.Add(avgLocalStress);
                AddParaToReport("Mean(LocalStress)", value, list);
                var rangeLocalStress = maxLocalStress - minLocalStress;
                value.Add(rangeLocalStress);
                AddParaToReport("Range(LocalStress)", value, list);
                var stdLocalStress = MathLib.CalculateStdDev(LocalStress);
                value.Add(stdLocalStress);
                AddParaToReport("StdD(LocalStress)", value, list);
                var LocalStresspct = stdLocalStress / avgLocalStress;
                value.Add(LocalStresspct);
                AddParaToReport("%StdD(LocalStress)", value, list);
                var nonuLocalStress = rangeLocalStress / (2 * avgLocalStress);
                value.Add(nonuLocalStress);
                AddParaToReport("%NonU(LocalStress)", value, list);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, and the columns completed so far are
                // returned.
                TALTALOR.Common.Logging.Log.WriteIfEnabled(LogCategory.ERROR, "HostReport", "Host report send error, message = " + ex.Message + ", location =" + ex.StackTrace);
            }

            var lValue = new LValue(list);
            return lValue;
        }

        /// <summary>
        /// Maps each writable property's DisplayAttribute Name to the property's own name, so a
        /// property can be looked up by its display text. Properties without the attribute, or with
        /// a null Name, are left out.
        /// </summary>
        public static Dictionary<string, string> GetDisplayNamePropertyNameDictionary(Type type)
        {
            var propertyInfos = type.GetProperties();
            var dictionary = new Dictionary<string, string>();
            foreach (var propertyInfo in propertyInfos)
            {
                var property = propertyInfo.Name;
                // Uses the raw Name, not GetName(), so a localized display name from a resource
                // type is not resolved here; GetDisplayName below does resolve it.
                var display = propertyInfo.GetCustomAttribute<DisplayAttribute>()?.Name;
                if (display != null && propertyInfo.CanWrite)
                {
                    // Two writable properties with the same display name make Add throw
                    // ArgumentException.
                    dictionary.Add(display, property);
                }
            }

            return dictionary;
        }

        /// <summary>A pad's values: those at its points' indexes.</summary>
        private static List<T> GetPadValues<T>(List<T> values, List<int> padIndexes)
        {
            // Indexes must lie within values, or the indexer throws ArgumentOutOfRangeException.
            // The output follows the order of padIndexes: values [5, 6, 7] with indexes [2, 0]
            // give [7, 5].
            return padIndexes.Select(x => values[x]).ToList();
        }

        /// <summary>
        /// Turns the buffered values into one report item, [AValue name, LValue of AValue strings],
        /// appends it to list and empties the buffer. Callers therefore add values, call this, and
        /// start the next item with an empty buffer. Under LONGEN, AddParaInfo extends the buffer
        /// first.
        /// </summary>
        private void AddParaToReport(string name, List<object> value, List<LValue> list)
        {
            var ret = new List<CxValue>();
            var listtemp = new List<AValue>();

            if (mStageType == MachineSeries.LONGEN)
                AddParaInfo(ref value, name);

            foreach (var item in value)
            {
                // Each value becomes text through its own ToString, which for doubles follows the
                // current culture's number format.
                listtemp.Add(new AValue(item.ToString()));
            }

            // The name comes first and the values second, so the receiver can read every item as a
            // label followed by a list.
            ret.Add(new AValue(name));
            ret.Add(new LValue(listtemp));
            list.Add(new LValue(ret));
            // Clearing is what lets one buffer serve every item; without it, each item would also
            // carry all earlier values.
            value.Clear();
        }

        /// <summary>
        /// Used for LONGEN items only. Chosen by the label, it appends a unit name, then the label,
        /// then summary values from AddParaData; labels that match no rule get nothing appended.
        /// </summary>
        private void AddParaInfo(ref List<object> value, string paraname)
        {
            // A null buffer is left as it is.
            if (value == null)
                return;

            switch (paraname)
            {
                // MSE and NGOF get the unit Unitless.
                case "MSE":
                case "NGOF":
                    value.Add("Unitless");
                    if (mStageType == MachineSeries.LONGEN)
                    {
                        value.Add(paraname);
                        AddParaData(ref value);
                    }
                    break;
                // Only the exact labels Z and FLSZ get Micron; derived labels such as Max(Z) fall
                // through to the default rules.
                case "Z":
                case "FLSZ":
                    value.Add("Micron");
                    if (mStageType == MachineSeries.LONGEN)
                    {
                        value.Add(paraname);
                        AddParaData(ref value);
                    }
                    break;

                default:
                    // Contains is ordinal and case-sensitive, so this needs an uppercase L and an
                    // uppercase S anywhere in the label. Max(FLSZ) and LocalStress match and get
                    // Angstrom, while GOF, LotID and GlobalStress do not.
                    if (paraname.Contains("L") && paraname.Contains("S"))
                    {
                        value.Add("Angstrom");
                        if (mStageType == MachineSeries.LONGEN)
                        {
                            value.Add(paraname);
                            AddParaData(ref value);
                        }
                    }
                    else if (paraname.Substring(0, 1) == "T" && paraname != "TotalPoint")
                    {
                        value.Add("Angstrom");
                        if (mStageType == MachineSeries.LONGEN)
                        {
                            value.Add(paraname);
                            AddParaData(ref value);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Appends seven summary values to a buffer that already holds the item's points, the unit
        /// and the label: Max, Min, Average, three zeros, and Max minus Min. They are computed over
        /// every entry whose text parses as a double.
        /// </summary>
        private void AddParaData(ref List<object> value)
        {
            var DataList = new List<double>();

            foreach (var item in value)
            {
                double temp = 0;
                // Parsing filters out the unit and label text, and double.TryParse uses the
                // current culture. If no entry parses, Max throws InvalidOperationException, which
                // ends the calling report.
                if (double.TryParse(item.ToString(), out temp))
                {
                    DataList.Add(temp);
                }
            }


            // Example: points 1.5 and 2.5 plus Angstrom and the label give the appended values
            // 2.5, 1.5, 2, 0, 0, 0 and 1.
            value.Add(DataList.Max());
            value.Add(DataList.Min());
            value.Add(DataList.Average());
            // The three zeros are boxed ints and are sent as the text 0.
            value.Add(0);
            value.Add(0);
            value.Add(0);
            value.Add(DataList.Max() - DataList.Min());
        }

        /// <summary>
        /// Converts text to the type of the named public property of classType. The name must exist
        /// there, or GetProperty returns null and reading PropertyType throws.
        /// </summary>
        private static object ConvertStringValue(string propertyName, Type classType, string stringValue)
        {
            var propertyInfo = classType.GetProperty(propertyName);
            var propertyType = propertyInfo.PropertyType;
            object convertedValue = null;

            // DateTime properties that carry a DisplayFormat are parsed exactly with the format
            // taken from it. Other properties, and DateTime properties without a format, go to the
            // type converter.
            if (propertyType == typeof(DateTime))
            {
                var dataFormatString = propertyInfo.GetCustomAttribute<DisplayFormatAttribute>()?.DataFormatString;
                if (dataFormatString != null)
                {
                    // The pattern takes the text between {0: and the closing brace, so
                    // {0:yyyyMMdd} yields yyyyMMdd.
                    var match = Regex.Match(dataFormatString, @"\{0:([^)]*)\}");
                    if (match.Groups.Count >= 2)
                    {
                        var format = match.Groups[1].Value;
                        // The invariant culture keeps month names and separators independent of
                        // the machine's settings; text that does not match the format throws
                        // FormatException.
                        convertedValue = DateTime.ParseExact(stringValue, format, CultureInfo.InvariantCulture.DateTimeFormat);
                    }
                }
            }

            if (convertedValue == null)
            {
                // TypeDescriptor's converter for the property type handles everything else, for
                // example the text 3.5 for a double property, and it throws when the text cannot
                // be converted.
                var typeConverter = System.ComponentModel.TypeDescriptor.GetConverter(propertyType);
                convertedValue = typeConverter.ConvertFromString(stringValue);
            }

            return convertedValue;
        }

        /// <summary>
        /// Returns display names in the order of propertyNames, looking each name up on
        /// CxTestResult first and CxFilmTestResult second. A name found on neither gives a null
        /// PropertyInfo, and GetDisplayName then throws.
        /// </summary>
        private List<string> GetColumnDisplayNames(IEnumerable<string> propertyNames)
        {
            var displayNames = new List<string>();
            foreach (var propertyName in propertyNames)
            {
                var propertyInfo = typeof(CxTestResult).GetProperty(propertyName) ?? typeof(CxFilmTestResult).GetProperty(propertyName);
                displayNames.Add(GetDisplayName(propertyInfo));
            }
            return displayNames;
        }

        /// <summary>
        /// Reads one property by name from the result's runtime type and formats it through
        /// GetValueString, so display attributes on that property apply. A missing property throws.
        /// </summary>
        private string GetResultValueString(string propertyNames, CxTestResult result)
        {
            var classType = result.GetType();
            var propertyInfo = classType.GetProperty(propertyNames);
            return GetValueString(propertyInfo, result);
        }

        /// <summary>
        /// Reflection read used for every numeric series. Every failure becomes 0.0: a missing
        /// property, a null value, or a value that is not a boxed double.
        /// </summary>
        private double GetResultValue(string propertyNames, CxTestResult result)
        {
            try
            {
                var classType = result.GetType();
                var propertyInfo = classType.GetProperty(propertyNames);
                var value = propertyInfo.GetValue(result);
                // Unboxing needs an exact double. A float, int or decimal property throws
                // InvalidCastException here and so also reads as 0.0, while a nullable double
                // holding a value unboxes fine.
                return (double)value;
            }
            catch (Exception)
            {
                return 0.0d;
            }
        }

        /// <summary>
        /// Formats several properties of one result in the order given, through the same
        /// attribute-aware GetValueString.
        /// </summary>
        private List<string> GetResultValueStrings(IEnumerable<string> propertyNames, CxTestResult result)
        {
            var classType = result.GetType();
            var value = new List<string>();
            foreach (var propertyName in propertyNames)
            {
                var propertyInfo = classType.GetProperty(propertyName);
                var stringValue = GetValueString(propertyInfo, result);
                value.Add(stringValue);
            }
            return value;
        }

        /// <summary>
        /// Builds a flat list that alternates a display name with a trailing colon and the
        /// formatted value, for each name in order, with each property looked up on TestReport.
        /// </summary>
        private List<string> GetNameValueCsvSubStrings(IEnumerable<string> propertyNames)
        {
            var subStrings = new List<string>();
            foreach (var propertyName in propertyNames)
            {
                var propertyInfo = typeof(TestReport).GetProperty(propertyName);
                subStrings.Add(GetDisplayName(propertyInfo) + ":");
                subStrings.Add(GetValueString(propertyInfo, this));
            }

            return subStrings;
        }

        /// <summary>
        /// Prefers DisplayAttribute.GetName(), which resolves localized names. It falls back to the
        /// property name when the attribute is absent or yields null or empty text.
        /// </summary>
        private string GetDisplayName(PropertyInfo propertyInfo)
        {
            string name = propertyInfo.GetCustomAttribute<DisplayAttribute>()?.GetName();
            return !string.IsNullOrEmpty(name) ? name : propertyInfo.Name;
        }

        /// <summary>
        /// Formats one property value for output. It is blank when the property carries
        /// EmptyDisplayValueAttribute; non-numeric properties get DisplayFormat applied with the
        /// invariant culture; everything else uses plain ToString, and null becomes empty text.
        /// </summary>
        private string GetValueString(PropertyInfo propertyInfo, object target)
        {
            // The getter runs before the attribute check, so a throwing getter throws even for a
            // property that would be shown blank.
            object value = propertyInfo.GetValue(target);
            var attribute = propertyInfo.GetCustomAttribute<EmptyDisplayValueAttribute>();
            if (attribute != null) return string.Empty;

            // Numeric properties skip DisplayFormat, so a format such as {0:F2} on a double has no
            // effect here and the value is sent with its full ToString text.
            if (!IsNumeric(propertyInfo))
            {
                var format = propertyInfo.GetCustomAttribute<DisplayFormatAttribute>()?.DataFormatString;
                if (!string.IsNullOrEmpty(format)) return string.Format(CultureInfo.InvariantCulture, format, value);
            }

            // ToString is called without a culture, so numbers use the current culture's decimal
            // separator.
            return value?.ToString() ?? "";
        }

        /// <summary>
        /// Returns a fresh list of the integral and floating-point TypeCodes on every access;
        /// Boolean, Char, DateTime and String are not in it.
        /// </summary>
        private List<TypeCode> NumericTypeCodes
        {
            get
            {
                return new List<TypeCode> { 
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
				TypeCode.UInt64 }; 
            }
        }

        /// <summary>
        /// True for built-in numeric property types and their nullable forms: int and double?
        /// count, while string and DateTime do not.
        /// </summary>
        private bool IsNumeric(PropertyInfo info)
        {
            var typeCode = Type.GetTypeCode(info.PropertyType);

            // Nullable types report TypeCode.Object, so the underlying type is checked instead.
            // For other object types GetUnderlyingType returns null, and Type.GetTypeCode(null)
            // gives TypeCode.Empty, which is not in the list.
            if (typeCode == TypeCode.Object)
                typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(info.PropertyType));

            return NumericTypeCodes.Any(x => x == typeCode);
        }
    }
}
