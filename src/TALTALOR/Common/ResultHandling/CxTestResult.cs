/*
 * Holds one measurement or alignment result as typed properties and turns a chosen subset of them
 * into parallel name and value lists of Cimetrix values. Properties marked with the nested
 * IncludeCxValue attribute are found by reflection in GetCxPropertyInfo. GetCxValueDictionary
 * joins their non-null values with AdditionalParameters and the paired N and K parameter tables,
 * and the GetParameterNames, GetCxParameterNames and GetCxParameterValues methods read or refresh
 * the cached cxValueDictionary from it. GOF values are truncated to a number of decimals read from
 * configuration at construction. GetCxValueAsFormattedStringDictionary goes the other way,
 * formatting received name/value lists with each property's DisplayFormat.
 */
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.Library;
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace TALTALOR.Common.ResultHandling
{
    public class CxTestResult : ICxTestResult
    {
        /// <summary>
        /// Cache of the last built name-to-value map. It stays null until GetParameterNames,
        /// GetCxParameterNames or GetCxParameterValues runs, and GetParameterNames never rebuilds
        /// it once it is set.
        /// </summary>
        protected Dictionary<string, CxValue> cxValueDictionary;

        [Display(Name = "Alignment")]
        [EmptyDisplayValue]
        public bool FieldAlignment { get; set; } = true;

        [Display(Name = "Score")]
        [DisplayFormat(DataFormatString = "{0:0.00000}")]
        [IncludeCxValue]
        public double AlignmentScore { get; set; } = 0;

        /// <summary>
        /// Outer keys group entries. On export, each outer key here is also looked up in
        /// KParametersDic, and its inner entries are paired with KParametersDic's by enumeration
        /// position.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> NParametersDic { get; set; } = new Dictionary<string, Dictionary<string, double>>();

        public Dictionary<string, Dictionary<string, double>> KParametersDic { get; set; } = new Dictionary<string, Dictionary<string, double>>();

        /// <summary>
        /// Extra name/value pairs exported after the attributed properties. A name equal to an
        /// exported property name makes Dictionary.Add throw ArgumentException in
        /// GetCxValueDictionary.
        /// </summary>
        public Dictionary<string, object> AdditionalParameters { get; set; } = new Dictionary<string, object>();

        public CxTestResult()
        {
            // Sets the number of decimal places kept for GOF values. It is read from configuration
            // on every construction, with 5 passed as the default.
            nGOF = Cimetrix.Library.ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<int>("ECS.WS.ReserveDecimalValue.NGOF", 5);
        }


        /// <summary>
        /// Truncates toward zero rather than rounding. nGOF sets a divisor of 1 followed by nGOF
        /// zeros, so with nGOF = 5, 0.1234567 becomes Truncate(12345.67) / 100000 = 0.12345, and
        /// -0.1234567 becomes -0.12345.
        /// </summary>
        private double DecimalValue(double value, int nGOF)
        {
            string stringN = "1";

            for (int i = 0; i < nGOF; i++)
            {
                stringN = stringN + "0";
            }

            int dValue = int.Parse(stringN);
            double dDecimalvalue = Math.Truncate(value * dValue) / dValue;

            return dDecimalvalue;
        }

        /// <summary>
        /// Set only in the constructor; every DecimalValue call in this class passes this value.
        /// </summary>
        private int nGOF
        {
            get;
            set;
        }

        /// <summary>
        /// The image sequence (position of image in recipe)
        /// </summary>
        [IncludeCxValue]
        [Display(Name = "Seq")]
        public string Sequence { get; set; }

        /// <summary>
        /// The X position (in mm) of the image with respect to wafer center
        /// </summary>
        [Display(Name = "X(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.####}")]
        [IncludeCxValue]
        public double? MeanX { get; set; }

        /// <summary>
        /// The X position (in mm) of the image with respect to wafer center
        /// </summary>
        [Display(Name = "WSSystemCordXMean(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.####}")]
        public double? X { get; set; }

        /// <summary>
        /// The Y position (in mm) of the image with respect to wafer center
        /// </summary>
        [Display(Name = "Y(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.####}")]
        [IncludeCxValue]
        public double? MeanY { get; set; }

        /// <summary>
        /// The Y position (in mm) of the image with respect to wafer center
        /// </summary>
        [Display(Name = "WSSystemCordYMean(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.####}")]
        public double? Y { get; set; }

        [Display(Name = "R(mm)")]
        public double? R { get; set; }

        [Display(Name = "Z(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        [IncludeCxValue]
        public double? Z { get; set; }

        [Display(Name = "Fls-Z")]
        [IncludeCxValue]
        public double? ZFS { get; set; }

        /// <summary>
        /// Mean squared estimator (mse)
        /// </summary>
        [IncludeCxValue]
        [DisplayFormat(DataFormatString = "{0:0.0}")]
        public double? MSE { get; set; }

        /// <summary>
        /// The goodness of fit (GOF) or match score
        /// </summary>
        public double? GOF { get; set; }

        /// <summary>
        /// The GOF percentage
        /// </summary>
        [IncludeCxValue]
        [Display(Name = "NGOF")]
        public double? GOFDisplayPercentage
        {
            // Returns 0 for a missing GOF instead of null, so the exported NGOF entry is always
            // present in GetCxValueDictionary, which skips only null values.
            get
            {
                if (GOFPercentage.HasValue)
                    return GOFPercentage.Value;
                else
                    return 0;
            }

            set
            {
                // Writes through to GOF, truncated; nothing is stored separately, so reading back
                // goes through GOFPercentage.
                this.GOF = value.HasValue ? DecimalValue(value.Value, nGOF) : (double?)null;
            }
        }

        /// <summary>
        /// The GOF percentage
        /// </summary>
        [Display(Name = "NGOF")]
        public double? GOFPercentage
        {
            get
            {
                // Truncates on every read, so a GOF assigned directly with more decimals is still
                // reported with at most nGOF decimals.
                return GOF.HasValue ? DecimalValue(GOF.Value, nGOF) : (double?)null;
            }

            set
            {
                this.GOF = value.HasValue ? DecimalValue(value.Value, nGOF) : (double?)null;
            }
        }

        [IncludeCxValue]
        [Display(Name = "Recipe")]
        public string RecipeName { get; set; }

        [IncludeCxValue]
        [Display(Name = "Recipe type")]
        public string RecipeType { get; set; }

        [Display(Name = "1σ")]
        public double? Sigma { get; set; }

        [Display(Name = "AVG")]
        public double? Average { get; set; }


        [DisplayFormat(DataFormatString = "{0:0.0}")]
        [IncludeCxValue]
        public double? Intensity { get; set; }

        //PixelXDifference
        [Display(Name = "PixDx")]
        [DisplayFormat(DataFormatString = "{0:0.0}")]
        public double? PixXDifference { get; set; }

        //PixelYDifference     
        [Display(Name = "PixDy")]
        [DisplayFormat(DataFormatString = "{0:0.0}")]
        public double? PixYDifference { get; set; }

        //FindMargeCordXDifference
        [Display(Name = "CordDx")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? CordXDifference { get; set; }

        //FindMargeCordYDifference
        [Display(Name = "CordDy")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? CordYDifference { get; set; }

        //MarginActualX
        [Display(Name = "WSSystemCordXActual")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSystemCordX { get; set; }

        //MarginActualY
        [Display(Name = "WSSystemCordYActual")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSystemCordY { get; set; }

        //MarginActualRz
        [Display(Name = "WSSystemCordRzActual")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSystemCordRz { get; set; }        

        [Display(Name = "WSSensorRz(°)")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSensorRz { get; set; }

        [Display(Name = "WSSensorY(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSensorY { get; set; }

        [Display(Name = "WSSensorX(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSensorX { get; set; }

        [Display(Name = "WSSensorRzBeforeFA(°)")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSensorRzBeforeFieldAlignment { get; set; }        

        [Display(Name = "WSSensorYBeforeFA(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSensorYBeforeFieldAlignment { get; set; }        

        [Display(Name = "WSSensorXBeforeFA(mm)")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? WSSensorXBeforeFieldAlignment { get; set; }        

        [Display(Name = "BeforeFocusZ")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? BeforeAutoFocusZ { get; set; }

        [Display(Name = "BeforeFocusFS")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? BeforeAutoFocusFS { get; set; }

        [Display(Name = "AfterFocusZ")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? AfterAutoFocusZ { get; set; }

        [Display(Name = "AfterFocusFS")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? AfterAutoFocusFS { get; set; }

        //depressed or raising
        [Display(Name = "DifferenceFS")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? DifferenceAutoFocusFS
        {
            get
            {
                // Gives the change across auto-focus as After minus Before, or null when either
                // reading is missing; Before 1.25 and After 1.20 give about -0.05.
                return AfterAutoFocusFS.HasValue && BeforeAutoFocusFS.HasValue ? AfterAutoFocusFS.Value - BeforeAutoFocusFS.Value : (double?)null;
            }

            // Assignments are discarded; the value is always derived from the two readings.
            set { }
        }

        [Display(Name = "DifferenceZ")]
        [DisplayFormat(DataFormatString = "{0:0.0000}")]
        public double? DifferenceAutoFocusZ
        {
            get
            {
                return AfterAutoFocusZ.HasValue && BeforeAutoFocusZ.HasValue ? AfterAutoFocusZ.Value - BeforeAutoFocusZ.Value : (double?)null;
            }
            set { }
        }
        public string Time { get; set; }

        public double? Temperature { get; set; }

        public string Message { get; set; }

        [Display(Name = "AzimuthAngle")]
        [DisplayFormat(DataFormatString = "{0:0.0}")]
        public double? PatternOrientation { get; set; }

        /// <summary>
        /// Builds the cache only on the first call, so properties set or cleared afterwards are not
        /// reflected here; with no cache it returns an empty list.
        /// </summary>
        public List<string> GetParameterNames()
        {
            if (cxValueDictionary == null)
                cxValueDictionary = GetCxValueDictionary();

            return cxValueDictionary?.Select(x => x.Key).ToList() ?? new List<string>();
        }

        /// <summary>
        /// Rebuilds on each call but replaces the cache only when the rebuild is non-empty, so an
        /// empty rebuild returns the previously cached names.
        /// </summary>
        public LValue GetCxParameterNames()
        {
            var tempCxValueDictionary = GetCxValueDictionary();
            if(tempCxValueDictionary.Count > 0)
                cxValueDictionary = tempCxValueDictionary;
            // Names here and values in GetCxParameterValues come from two separate rebuilds, so
            // they line up only if the object is not changed between the two calls.
            return new LValue(cxValueDictionary.Keys.Select(x => CxValue.Create(x)));
        }

        public LValue GetCxParameterValues()
        {
            var tempCxValueDictionary = GetCxValueDictionary();
            if (tempCxValueDictionary.Count > 0)
                cxValueDictionary = tempCxValueDictionary;
            return new LValue(cxValueDictionary.Values);
        }

        /// <summary>
        /// Exposes the cache; assignments are ignored, and it is null until one of the three
        /// methods above has run.
        /// </summary>
        public Dictionary<string, CxValue> CxValueDictionary
        {
            get { return cxValueDictionary; }
            set { }
        }

        /// <summary>
        /// Builds a result from parallel name and value lists through CxTestResultFactory.
        /// </summary>
        public static CxTestResult GetCxTestResult(LValue parameterNames, LValue parameterValues)
        {
            var factory = new CxTestResultFactory<CxTestResult>();
            return factory.Create(parameterNames, parameterValues);
        }

        /// <summary>
        /// Produces display strings for each pair whose name is a string value; pairs with
        /// non-string names are skipped. Only properties that carry IncludeCxValue are looked up,
        /// so a name such as X counts as having no property.
        /// </summary>
        public Dictionary<string, string> GetCxValueAsFormattedStringDictionary(LValue parameterNames, LValue parameterValues)
        {
            var results = new Dictionary<string, string>();
            int nameCount = parameterNames.Value.Count;
            int valueCount = parameterValues.Value.Count;

            if (nameCount != valueCount)
                throw new InvalidOperationException("Number of parameter names and values do not match");

            var properties = GetCxPropertyInfo();
            for (int i = 0; i < nameCount; i++)
            {
                var cxName = parameterNames.Value[i];
                var cxValue = parameterValues.Value[i].GetValue();

                if (cxName.ValueType == CxValueType.String)
                {
                    string value;

                    var prop = properties.SingleOrDefault(x => x.Name == (cxName.GetValue() as string));
                    string format = prop?.GetCustomAttribute<DisplayFormatAttribute>()?.DataFormatString;

                    // A matched property with DisplayFormat uses that pattern, e.g. 2.5 with
                    // {0:0.0000} gives 2.5000. An unmatched name with a double value keeps up to
                    // five decimals, so 1.234567 gives 1.23457. Everything else, including matched
                    // properties without DisplayFormat, uses ToString.
                    if (prop != null && format != null)
                    {
                        value = string.Format(format, cxValue);
                    }
                    else if(prop == null && cxValue.GetType() == typeof(double))
                    {
                        value = string.Format("{0:0.#####}", cxValue);
                    }
                    else
                    {
                        value = cxValue.ToString();
                    }
                    // Uses the raw name string as the key; a repeated name throws
                    // ArgumentException.
                    results.Add(((AValue)cxName).Value, value);

                }
            }
            return results;
        }

        /// <summary>
        /// Collects the public properties of the immediate base type, including what it inherits,
        /// plus those declared on the runtime type, then keeps only those marked IncludeCxValue.
        /// For a plain CxTestResult the base is object, so only its own properties count.
        /// </summary>
        public PropertyInfo[] GetCxPropertyInfo()
        {
            var baseProps = GetType().BaseType.GetProperties();
            var thisProps = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance
                                                             | BindingFlags.DeclaredOnly);

            return baseProps.Union(thisProps).Where(x => Attribute.IsDefined(x, typeof(IncludeCxValue))).ToArray();
        }

        /// <summary>
        /// Entries go in this order: attributed properties with non-null values, then
        /// AdditionalParameters, then N/K pairs. A name that appears in two sources makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        protected virtual Dictionary<string, CxValue> GetCxValueDictionary()
        {
            var valueDictionary = new Dictionary<string, CxValue>();

            foreach (var property in GetCxPropertyInfo())
            {
                var value = property.GetValue(this);
                if (value != null)
                {
                    valueDictionary.Add(property.Name, CxValue.Create(value));
                }
            }

            foreach(var key in AdditionalParameters)
            {
                valueDictionary.Add(key.Key, CxValue.Create(key.Value));
            }

            // The N/K tables are exported only when both are non-empty and have the same number of
            // outer keys; otherwise they are left out without notice.
            if (NParametersDic.Count > 0 && KParametersDic.Count == NParametersDic.Count)
            {
                foreach(var key in NParametersDic.Keys)
                {
                    var nDic = NParametersDic[key];
                    var kDic = KParametersDic[key];
                    var nKeys = nDic.Keys.ToArray();
                    var kKeys = kDic.Keys.ToArray();

                    // Walks the N entries and takes the K entry at the same position, interleaving
                    // N then K names; N {a:1, b:2} with K {c:3, d:4} adds a, c, b, d.
                    for (int i = 0; i < nKeys.Length; i++)
                    {
                        valueDictionary.Add(nKeys[i].ToString(), CxValue.Create(nDic[nKeys[i]]));
                        valueDictionary.Add(kKeys[i].ToString(), CxValue.Create(kDic[kKeys[i]]));
                    }
                }

            }

            return valueDictionary;
        }

        /// <summary>
        /// Marks a property for export; it is protected so derived result types can tag their own
        /// properties.
        /// </summary>
        protected class IncludeCxValue : Attribute
        {
            public IncludeCxValue() { }
        }

    }
}
