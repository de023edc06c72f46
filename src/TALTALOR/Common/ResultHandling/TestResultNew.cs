/*
 * Collects measurement values per data type and turns them into per-point results and a CSV
 * report. Each data type's name keys its own list of ResultClass entries, and each entry holds
 * only that type's value. When a value of the end type arrives, every list is padded to the end
 * type's count, so index i lines up across all lists. GetResultCollection then merges index i of
 * every list into one point.
 */
using Cimetrix.Value;
using TALTALOR.Common.Base;
using TALTALOR.Common.Logging;
using TALTALOR.RecipeManager.RecipeRepository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TALTALOR.Common.ResultHandling
{
    public class TestResultNew
    {
        private Dictionary<string, List<ResultClass>> Result;
        private IResultInterface.DataType mEndType = IResultInterface.DataType.Thickness;
        private DateTime mStartTime = DateTime.Now;
        public TestResultNew()
        {
            Result = new Dictionary<string, List<ResultClass>>();

            // Starts at 1 and skips undefined numbers, so those types get no list, and adding or
            // reading them throws KeyNotFoundException.
            for (int i = 1; i < (int)IResultInterface.DataType.Max; i++)
            {
                if (Enum.IsDefined(typeof(IResultInterface.DataType), i))
                {
                    Result.Add(((IResultInterface.DataType)i).ToString(), new List<ResultClass>());
                }
            }
        }

        public void AddValueByDataType(IResultInterface.DataType type, object value)
        {
            // Accepts the value only if its runtime type name starts with the registered type
            // name, ignoring case. A mismatch is logged and the value is dropped. A null value
            // throws here.
            if (!value.GetType().Name.StartsWith(IResultInterface.DataTypeEnum.GetTypeName(type), StringComparison.OrdinalIgnoreCase))
            {
                Log.WriteIfEnabled(LogCategory.ERROR, "TestResult", "Type check failed. Parameter name is" + type.ToString() + ", Value type is " +
                    value.GetType().Name + ", Parameter type is" + IResultInterface.DataTypeEnum.GetTypeName(type));
            }
            else
            {
                ResultClass temp = new ResultClass();
                // ResultClass needs a property with exactly the data type's name. Otherwise
                // property is null and SetValue throws.
                PropertyInfo property = typeof(ResultClass).GetProperty(type.ToString());
                property.SetValue(temp, value, null);

                Result[type.ToString()].Add(temp);
                // Example: with end type Thickness, a third Thickness value makes that list's
                // count 3, so every shorter list is padded to 3 entries.
                if (type == mEndType)
                    ResultCompletion(Result[type.ToString()].Count);
            }
                
        }

        public List<ResultClass> GetValueByDataType(IResultInterface.DataType type)
        {
            return Result[type.ToString()];
        }

        public void SetEndTypeResultCompletion(IResultInterface.DataType type)
        {
            mEndType = type;
        }

        /// <summary>
        /// One CxFilmTestResult per completed point: the values at the point's index in each data type's list.
        /// </summary>
        public CxTestResultCollection GetResultCollection()
        {
            List<CxTestResult> results = new List<CxTestResult>();
            for (int i = 0; i < Result[mEndType.ToString()].Count; i++)
            {
                ResultClass point = new ResultClass();
                foreach (KeyValuePair<string, List<ResultClass>> pair in Result)
                {
                    PropertyInfo property = typeof(ResultClass).GetProperty(pair.Key);
                    // Padding keeps every list at least as long as the end type's list; a shorter
                    // list would throw ArgumentOutOfRangeException here.
                    property.SetValue(point, property.GetValue(pair.Value[i]), null);
                }
                results.Add(new CxFilmTestResult(point));
            }
            return new CxTestResultCollection(results);
        }

        public void SaveTotalReportToCSV()
        {
            TestReport report = new TestReport
            {
                WaferID = (string)Global.DVMap["WaferID"].Value,
                LotID = (string)Global.DVMap["LotID"].Value,
                ResultCollection = GetResultCollection(),
                WaveLength = new List<double>(),
                N = new List<double>(),
                K = new List<double>()
            };
            report.SetStartDateTime(mStartTime);
            report.SetEndDateTime(DateTime.Now);
            Directory.CreateDirectory(Global.FilmResultDirectory);
            // The file name comes from the current time, so two saves within one formatted time
            // unit overwrite each other.
            File.WriteAllText(Global.FilmResultDirectory + DateTime.Now.ToString(Global.DateStringFormat) + ".csv", report.ToCsv());
        }
        private void ResultCompletion(int listCount)
        {
            foreach(KeyValuePair<string, List<ResultClass>> pair in Result )
            {
                while (pair.Value.Count < listCount)
                {
                    pair.Value.Add(new ResultClass());
                }
            }
        }
    }
}
