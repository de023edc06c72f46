/*
 * Holds one measurement point's values: stage and wafer coordinates, fit quality, alignment and
 * autofocus data, temperatures, recipe identity, and keyed result tables. TestResultNew stores one
 * of these for each added value and sets a single property chosen through reflection by the data
 * type's name. It then merges those entries into one point, so renaming a property breaks the
 * lookup for the matching data type.
 */
using System.Collections.Generic;

namespace TALTALOR.Common.ResultHandling
{
    public class ResultClass
    {

        public string Sequence { get; set; }

        public double WaferCordX { get; set; }
        public double WaferCordY { get; set; }
        public double WSSystemCordX { get; set; }
        public double WSSystemCordY { get; set; }
        public double WaferStageR { get; set; }
        public double WaferStageRz { get; set; }

        public double WaferStageZ { get; set; }
        public double FS { get; set; }
        public double MSE { get; set; }
        public double GOF { get; set; }
        public int Layer { get; set; }

        public double Intensity { get; set; }
        public bool IsAlignmented { get; set; }
        public string Message { get; set; }
        public double ChamberTemperature { get; set; }
        public double SETemperature { get; set; }

        public double PixXDifference { get; set; }
        public double PixYDifference { get; set; }
        public double CordXDifference { get; set; }
        public double CordYDifference { get; set; }
        public double BeforAutoFousZ { get; set; }
        public double BeforAutoFousFS { get; set; }
        public double AfterAutoFousZ { get; set; }
        public double AfterAutoFousFS { get; set; }
        /// <summary>
        /// Two-level string-keyed tables, created empty so reads need no null check unless a caller
        /// assigns null.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> N { get; set; } = new Dictionary<string, Dictionary<string, double>>();
        public Dictionary<string, Dictionary<string, double>> K { get; set; } = new Dictionary<string, Dictionary<string, double>>();
        public string RecipeName { get; set; }
        public string RecipeType { get; set; }
        
        /// <summary>
        /// Created empty, like OCD below, so lookups start from an empty table rather than null.
        /// </summary>
        public Dictionary<int, double> Thickness { get; set; } = new Dictionary<int, double>();
        public Dictionary<string, double> OCD { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// Empty string by default, so string operations on an unset time do not throw.
        /// </summary>
        public string Time { get; set; } = "";

        /// <summary>
        /// A point never given alignment data reads as aligned with a score of 0.0.
        /// </summary>
        public bool FieldAlignment { get; set; } = true;
        public double AlignmentScore { get; set; } = 0.0;
    }
}
