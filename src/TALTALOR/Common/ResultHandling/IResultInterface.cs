/*
 * Collects the measurement results of one run into a TestResultNew object and publishes them to
 * the UI, to host reports and to CSV. ReadResultConfiguration must run first. It reads the process
 * mode and the cycle, cell, point and repeat counts from configuration, replaces the result object
 * and seeds one Sequence label per expected point. Measurement code then adds values by DataType
 * through SavaDataByType. The Send methods write either the last point or the whole collection
 * into Global.DVMap entries. The nested DataType enum tags each result kind with a type-name
 * string that DataTypeEnum reads back by reflection.
 */
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.Library;
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TALTALOR.Common.Base;
using TALTALOR.RecipeManager.RecipeRepository.Stress;
using TALTALOR.Common.Logging;

namespace TALTALOR.Common.ResultHandling
{
    public class IResultInterface:IResultHandlingInterface
    {
        /// <summary>
        /// Shared result store read by every save and report method; ReadResultConfiguration swaps
        /// in a fresh instance, so anything saved before that call is dropped.
        /// </summary>
        private TestResultNew resultRowData = new TestResultNew();
        private TestResultNew ResultRowData
        {
            get { return resultRowData; }
            set { resultRowData = value; }
        }

        /// <summary>
        /// Defaults stay in effect until ReadResultConfiguration runs; with all counts at 1 the run
        /// expects a single point.
        /// </summary>
        ProcessMode mProcessMode = ProcessMode.Unpatterned_Mapping;
        private StressRecipe mStressRecipe;

        int mCycleTimes = 1;
        bool mIsUnpatterned = true;
        int mCellCount = 1;
        int mPointCount = 1;
        int mRepeatTimes = 1;
        /// <summary>
        /// Number of points the run expects, and so the number of Sequence labels seeded; set by
        /// ReadResultConfiguration.
        /// </summary>
        int mAllPointLength = 1;

        private void SetEndTypeResultCompletion(DataType type)
        {
            ResultRowData.SetEndTypeResultCompletion(type);
        }

        /// <summary>
        /// Adds one Sequence label per expected point, in point order 1..mAllPointLength; a zero
        /// count anywhere gives a length of 0 and no labels.
        /// </summary>
        private void SetSequence()
        {
            for (int i = 0; i < mAllPointLength; i++)
            {
                int cordIndex = 0;
                ResultRowData.AddValueByDataType(DataType.Sequence,
                CalculateSequence(i + 1, ref cordIndex));
            }
        }

        public void SavaDataByType(DataType type, object value)
        {
            // Null values are ignored silently rather than stored, so a missing measurement leaves
            // no entry for that type.
            if (value == null)
                return;

            ResultRowData.AddValueByDataType(type, value);
        }

        public void ReadResultConfiguration()
        {
            mProcessMode = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<ProcessMode>("ECS.WS.Result.ProcessMode", ProcessMode.Unpatterned_Mapping);
            mIsUnpatterned = mProcessMode == ProcessMode.Unpatterned_Mapping;
            mCycleTimes = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<int>("ECS.WS.Result.CycleTimes", 1);
            mCellCount = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<int>("ECS.WS.Result.CellCount", 1);
            mPointCount = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<int>("ECS.WS.Result.PointCount", 1);
            mRepeatTimes = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<int>("ECS.WS.Result.RepeatTimes", 1);

            // Example: 2 cycles, 3 points and 2 repeats give 12 points; in patterned mode with 4
            // cells this becomes 48.
            mAllPointLength = mCycleTimes * mPointCount * mRepeatTimes;
            if (!mIsUnpatterned)
                mAllPointLength *= mCellCount;

            // The counts must be read before this reset and SetSequence, because the labels are
            // derived from them.
            ResultRowData = new TestResultNew();
            SetSequence();
        }

        public void SaveTotalReportToCSV()
        {
            ResultRowData.SaveTotalReportToCSV();
        }

        public void SendSinglePointReportToUI()
        {
            CxTestResult lastPoint = ResultRowData.GetResultCollection().LastOrDefault();
            // An empty collection gives null here, and then nothing is written to the UI entry.
            if (lastPoint != null)
                Global.DVMap["SinglePointResult"].Value = new LValue(new[] { lastPoint.GetCxParameterNames(), lastPoint.GetCxParameterValues() });
        }

        public void SendTotalReportToUI()
        {
            Global.DVMap["TotalResult"].Value = ResultRowData.GetResultCollection().GetCxValue();
        }

        public void SendSinglePointReportToHost()
        {
            CxTestResultCollection collection = ResultRowData.GetResultCollection();
            // Skip(Count - 1) keeps only the final result; on an empty collection the negative
            // count skips nothing, so an empty collection is reported.
            Global.DVMap["SinglePointReport"].Value = GetHostReport(new CxTestResultCollection(collection.Skip(collection.Count - 1).ToList()));
        }

        public void SendTotalReportToHost()
        {
            Global.DVMap["TotalReport"].Value = GetHostReport(ResultRowData.GetResultCollection());
        }

        private LValue GetHostReport(CxTestResultCollection collection)
        {
            // Cast throws if any stored result is not a CxFilmTestResult.
            List<CxFilmTestResult> points = collection.Cast<CxFilmTestResult>().ToList();
            // DefaultIfEmpty(0) makes an empty collection yield zero layers instead of Max
            // throwing.
            int layerCount = points.Select(x => x.LayerCount.Value).DefaultIfEmpty(0).Max();

            List<string> thicknessNames = new List<string>();
            List<List<double>> thicknessValues = new List<List<double>>();
            // Builds one named column per layer; with 2 layers the names are T1 and T2, and each
            // list holds that layer's thickness for every point in collection order.
            for (int i = 0; i < layerCount; i++)
            {
                thicknessNames.Add("T" + (i + 1));
                // ToList evaluates the lambda at once, so the captured loop variable i still has
                // this iteration's value.
                thicknessValues.Add(points.Select(x => x.Thickness[i]).ToList());
            }

            // The machine series falls back to CL when the parameter is not configured, and it is
            // passed through to HostReport.ToReport.
            MachineSeries series = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<MachineSeries>("System.MachineSeries", MachineSeries.CL);
            return new HostReport(collection).ToReport(thicknessNames, thicknessValues, series);
        }

        public static class DataTypeEnum
        {
            /// <summary>
            /// Looks up the enum member's field by name and returns the Value of its first
            /// ParameterType attribute, or null when the member has none.
            /// </summary>
            public static string GetTypeName(System.Enum value)
            {
                string enumStr = null;
                Type t = value.GetType();
                FieldInfo fi = t.GetField(value.ToString());
                ParameterType[] att = fi.GetCustomAttributes(typeof(ParameterType), false) as ParameterType[];
                if (att.Length > 0)
                {
                    enumStr = att[0].Value;
                }
                return enumStr;
            }
        }

        public class ParameterType : Attribute
        {
            private string _value;
            public ParameterType(string value)
            {
                _value = value;
            }
            //只读属性
            public string Value
            {
                get { return _value; }
            }
        }

        /// <summary>
        /// Result kinds accepted by SavaDataByType; each member's ParameterType string names the
        /// kind of value stored, for example Thickness, OCD, N and K are tagged Dictionary.
        /// </summary>
        public enum DataType
        {
            [ParameterType("string")]
            First,
            [ParameterType("double")]
            WaferCordX,
            [ParameterType("double")]
            WaferCordY,
            [ParameterType("double")]
            WSSystemCordX,
            [ParameterType("double")]
            WSSystemCordY,
            [ParameterType("double")]
            WaferStageR,
            [ParameterType("double")]
            WaferStageRz,
            [ParameterType("double")]
            WaferStageZ,
            [ParameterType("Dictionary")]
            Thickness,
            [ParameterType("int")]
            Layer,
            [ParameterType("double")]
            MSE,
            [ParameterType("double")]
            GOF,
            [ParameterType("Dictionary")]
            OCD,
            [ParameterType("Dictionary")]
            N,
            [ParameterType("Dictionary")]
            K,
            [ParameterType("double")]
            ChamberTemperature,
            [ParameterType("double")]
            SETemperature,
            [ParameterType("double")]
            Intensity,
            [ParameterType("double")]
            FS,
            [ParameterType("bool")]
            FieldAlignment,
            [ParameterType("string")]
            RecipeName,
            [ParameterType("string")]
            RecipeType,
            [ParameterType("string")]
            Time,
            [ParameterType("string")]
            Message,
            [ParameterType("string")]
            Sequence,
            [ParameterType("double")]
            PixXDifference,
            [ParameterType("double")]
            PixYDifference,
            [ParameterType("double")]
            CordXDifference,
            [ParameterType("double")]
            CordYDifference,
            [ParameterType("double")]
            AlignmentScore,
            [ParameterType("double")]
            BeforAutoFousZ,
            [ParameterType("double")]
            BeforAutoFousFS,
            [ParameterType("double")]
            AfterAutoFousZ,
            [ParameterType("double")]
            AfterAutoFousFS,
            [ParameterType("string")]
            Max
        }


        /// <summary>
        /// Turns a 1-based point order into a label (point—repeat when unpatterned,
        /// cell—point—repeat when patterned) and outputs the coordinate index through cordIndex.
        /// The cycle is counted but not part of the label. Orders of 0 or less return an empty
        /// string.
        /// </summary>
        private string CalculateSequence(int pointOrder, ref int cordIndex)
        {
            string sequence = "";

            if (pointOrder <= 0)
            {
                return sequence;
            }

            int cycle = 0;
            int cell = 0;
            int point = 0;
            int rept = 0;

            if (mIsUnpatterned)
            {
                int cycleCount = mPointCount * mRepeatTimes;
                int iCycle = pointOrder / cycleCount;
                int lastPointInCycle = 0;


                // An order that is an exact multiple of the cycle size is the last point of the
                // previous cycle, not the first of the next, hence iCycle - 1 and a full cycle
                // count.
                if (iCycle > 0 && pointOrder % cycleCount == 0)
                {
                    cycle = iCycle - 1;
                    lastPointInCycle = cycleCount;
                }
                else
                {
                    cycle = iCycle;
                    lastPointInCycle = pointOrder % cycleCount;
                }

                int iPoint = lastPointInCycle / mRepeatTimes;

                // The same boundary rule one level down: an exact multiple of mRepeatTimes is the
                // last repeat of the previous point.
                if (iPoint > 0 && lastPointInCycle % mRepeatTimes == 0)
                {
                    point = iPoint - 1;
                    rept = mRepeatTimes;
                }
                else
                {
                    point = iPoint;
                    rept = pointOrder % mRepeatTimes;
                }
                // Example with 3 points and 2 repeats: order 6 gives cycle 0, point 2, repeat 2,
                // index 2 and label 3—2. Order 7 gives cycle 1, point 0, repeat 1, index 3 and
                // label 1—1.
                cordIndex = cycle * mPointCount + point;
                sequence = $"{point + 1}—{rept}";
            }
            else
            {
                // Patterned mode nests cells between cycles and points; each cell spans
                // mPointCount * mRepeatTimes orders.
                int cycleCount = mCellCount * mPointCount * mRepeatTimes;
                int cellCount = mPointCount * mRepeatTimes;

                int iCycle = pointOrder / cycleCount;

                int lastPointInCycle = 0;

                if (iCycle > 0 && pointOrder % cycleCount == 0)
                {
                    cycle = iCycle - 1;
                    lastPointInCycle = cycleCount;
                }
                else
                {
                    cycle = iCycle;
                    lastPointInCycle = pointOrder % cycleCount;
                }

                int iCell = lastPointInCycle / cellCount;
                int lastPointInCell = 0;

                if (iCell > 0 && lastPointInCycle % cellCount == 0)
                {
                    cell = iCell - 1;
                    lastPointInCell = cellCount;
                }
                else
                {
                    cell = iCell;
                    lastPointInCell = pointOrder % cellCount;
                }

                int iPoint = lastPointInCell / mRepeatTimes;

                if (iPoint > 0 && lastPointInCell % mRepeatTimes == 0)
                {
                    point = iPoint - 1;
                    rept = mRepeatTimes;
                }
                else
                {
                    point = iPoint;
                    rept = pointOrder % mRepeatTimes;
                }
                // Example with 2 cells, 2 points and 2 repeats: order 5 gives cell 1, point 0,
                // repeat 1, index 2 and label 2—1—1. Order 8 gives cell 1, point 1, repeat 2,
                // index 3 and label 2—2—2.
                cordIndex = cycle * mCellCount * mPointCount + cell * mPointCount + point;
                sequence = $"{cell + 1}—{point + 1}—{rept}";
            }

            return sequence;

        }
    }
}
