/*
 * Builds a result of any ICxTestResult type from two parallel CxValue lists, one of names and one
 * of values. Names are matched to the type's selected properties, and everything else is collected
 * in AdditionalParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cimetrix.Value;
using TALTALOR.Common.Base;
using TALTALOR.RecipeManager.RecipeRepository;

namespace TALTALOR.Common.ResultHandling
{
    public class CxTestResultFactory<T> : ICxTestResultFactory<T> where T: ICxTestResult
    {
        /// <summary>
        /// Replaced on each Create call and left filled afterwards, so subclasses can read the
        /// name-to-value pairs after calling the base.
        /// </summary>
        public Dictionary<String, CxValue> CxValueDictionary { get; private set; }

        private T GetInstance()
        {
            return Activator.CreateInstance<T>();
        }

        public virtual T Create(LValue parameterNames, LValue parameterValues)
        {
            var result = GetInstance();
            var namesCount = parameterNames.Value.Count;
            var valuesCount = parameterValues.Value.Count;
            // Lists of unequal length are rejected before anything is stored.
            if (namesCount != valuesCount) throw new InvalidOperationException("Number of parameter names and values do not match");

            CxValueDictionary = new Dictionary<string, CxValue>();
            for (int i = 0; i < namesCount; i++)
            {
                var name = parameterNames.Value[i];
                // Names that are not strings are skipped together with their values; a repeated
                // name throws from Dictionary.Add.
                if (name.ValueType == CxValueType.String)
                {
                    CxValueDictionary.Add(((AValue)name).Value, parameterValues.Value[i]);
                }
            }

            var includedPropertyInfos = result.GetCxPropertyInfo().ToList();
            foreach (KeyValuePair<String, CxValue> item in CxValueDictionary)
            {
                // Matching is by exact property name among GetCxPropertyInfo's results;
                // SingleOrDefault throws if two of them share a name.
                PropertyInfo propertyInfo = includedPropertyInfos.SingleOrDefault(x => x.Name == item.Key);
                if (propertyInfo != null && propertyInfo.CanWrite)
                {
                    try
                    {
                        // A value whose type cannot be assigned to the property makes SetValue
                        // throw, and the pair then goes to AdditionalParameters instead.
                        propertyInfo.SetValue(result, item.Value.GetValue());
                    }
                    catch (Exception)
                    {
                        result.AdditionalParameters.Add(item.Key, item.Value.GetValue());
                    }
                }
                else
                {
                    result.AdditionalParameters.Add(item.Key, item.Value.GetValue());
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Marker attribute with no members.
    /// </summary>
    public class EmptyDisplayValueAttribute : Attribute
    {
    }
}
