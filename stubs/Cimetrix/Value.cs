// Stand-in for Cimetrix's framework (Cimetrix.Value): a small working replacement with only what src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cimetrix.Value
{
    public enum CxValueType
    {
        String,
        List,
        Double,
        Int32,
        Boolean
    }

    /// <summary>A value of the controller's data: a string, a list of values, or a double, int or bool.</summary>
    public abstract class CxValue
    {
        public abstract CxValueType ValueType { get; }

        public abstract object GetValue();

        /// <summary>Wraps a string as an AValue; keeps a double, int or bool as it is.</summary>
        public static CxValue Create(object value)
        {
            switch (value)
            {
                case string text:
                    return new AValue(text);
                case double number:
                    return new ScalarValue(CxValueType.Double, number);
                case int number:
                    return new ScalarValue(CxValueType.Int32, number);
                case bool flag:
                    return new ScalarValue(CxValueType.Boolean, flag);
                default:
                    throw new ArgumentException("No CxValue for a value of type " + (value?.GetType().Name ?? "null"));
            }
        }

        private class ScalarValue : CxValue
        {
            private readonly CxValueType mValueType;
            private readonly object mValue;

            public ScalarValue(CxValueType valueType, object value)
            {
                mValueType = valueType;
                mValue = value;
            }

            public override CxValueType ValueType => mValueType;

            public override object GetValue() => mValue;
        }
    }

    /// <summary>A string value.</summary>
    public class AValue : CxValue
    {
        public AValue(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override CxValueType ValueType => CxValueType.String;

        public override object GetValue() => Value;
    }

    /// <summary>A list of values.</summary>
    public class LValue : CxValue
    {
        public LValue(IEnumerable<CxValue> values)
        {
            Value = values.ToList();
        }

        public List<CxValue> Value { get; }

        public override CxValueType ValueType => CxValueType.List;

        public override object GetValue() => Value;
    }
}
