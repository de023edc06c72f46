/*
 * Wraps a list of CxTestResult objects and converts it to and from one Cimetrix list value whose
 * elements are two-item lists of parameter names and values. GetCxValue builds that shape from
 * each result, and GetResultCollection reads it back through CxTestResult.GetCxTestResult. The
 * name helpers merge every result's exported names for report columns.
 */
using Cimetrix.Value;
using TALTALOR.Common.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TALTALOR.Common.ResultHandling
{
   public class CxTestResultCollection : Collection<CxTestResult>, ITestReportElement
    {
        public CxTestResultCollection(IList<CxTestResult> results) : base(results) { }

        /// <summary>
        /// Merges names in first-seen order without duplicates. Each result's names come from its
        /// cached dictionary, which is built here for any result not exported before.
        /// </summary>
        public List<string> GetAllParameterNames()
        {
            var list = new List<string>();
            foreach (var result in this.Items)
            {
                var paramNames = result.GetParameterNames().Where(x => !list.Contains(x));
                list.AddRange(paramNames);
            }
            return list;
        }

        public LValue GetCxValue()
        {
            var collection = new List<LValue>();
            foreach (var result in this.Items)
            {
                var names = result.GetCxParameterNames();
                var values = result.GetCxParameterValues();
                collection.Add(new LValue(new[] { names, values }));
            }
            return new LValue(collection);
        }

        /// <summary>
        /// Rejects any element that is not a list of exactly two items. An item that is not itself
        /// an LValue becomes null before it reaches the factory.
        /// </summary>
        public static CxTestResultCollection GetResultCollection(LValue value)
        {
            List<CxTestResult> results = new List<CxTestResult>();
            for (int i = 0; i < value.Value.Count; i++)
            {
                var resultValue = value.Value[i];
                if (resultValue.ValueType != CxValueType.List)
                    throw new System.InvalidOperationException("Should be of type " + CxValueType.List.ToString());
                var resultValueList = (LValue)resultValue;
                if (resultValueList.Value.Count != 2)
                    throw new System.InvalidOperationException("Should have 2 lists for names and values");
                var nameList = resultValueList.Value[0] as LValue;
                var valueList = resultValueList.Value[1] as LValue;
                var result = CxTestResult.GetCxTestResult(nameList, valueList);
                results.Add(result);
            }
            return new CxTestResultCollection(results);
        }

        public List<string> GetTestReportParameterNames()
        {
            var removeItems = new string[] { "GOFDisplayPercentage" };
            return GetAllParameterNames().Except(removeItems).ToList();
        }
    }
}
