/*
 * Builds film measurement results that hold per-layer thickness values alongside the shared test
 * result fields. A result is built in one of two ways: by copying field by field from one of three
 * source types, or from parallel name and value lists through the nested factory. The factory
 * fills properties by name and then turns each "ThicknessN(Å)" entry into slot N-1 of the
 * Thickness array. SetThickness keeps LayerCount at least one past the highest index written.
 * Unless told not to, it also mirrors slots below LayerCount into AdditionalParameters under that
 * key format and removes keys at or beyond it.
 */
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;

namespace TALTALOR.Common.ResultHandling
{
    /// <summary>
    /// Holds layer thickness values indexed from zero; readers and SetThickness share one backing
    /// array, so its length limits the usable layer indexes.
    /// </summary>
    public class Thickness
    {
        /// <summary>
        /// Defaults to 100 zeroed slots; the parameterless constructor keeps this, so indexes 0 to
        /// 99 are writable.
        /// </summary>
        double[] thickness = new double[100];
        public Thickness(double[] values)
        {
            // Keeps the caller's array itself rather than a copy, so later writes through
            // SetThickness change that array, and its length replaces the default 100.
            thickness = values;
        }

        public Thickness()
        {
                
        }
        /// <summary>
        /// Returns the array length, not the number of layers in use; LayerCount on the result
        /// tracks that.
        /// </summary>
        public int Count()
        {
            return thickness.Count();
        }

        public double this[int i]
        {
            get
            {
                return thickness[i];
            }
        }

        /// <summary>
        /// The index must fall inside the backing array or the array access throws.
        /// </summary>
        internal void SetThickness(int index, double value)
        {
            thickness[index] = value;
        }

        public double[] Values => thickness;
    }

    public class CxFilmTestResult: CxTestResult
    {
        public const string THICKNESSSUBSTRING = "Thickness";

        public Thickness Thickness { get; } = new Thickness();

        public CxFilmTestResult() 
        {
        }

        /// <summary>
        /// Copies a base result into the film type, then rebuilds the thickness array from its
        /// thickness keys.
        /// </summary>
        public CxFilmTestResult(CxTestResult result): this()
        {
            var factory = new CxFilmTestResultFactory();
            // Reflects over the base type's public properties; each writable one is read from the
            // source and written to the same-named property on this instance.
            var properties = typeof(CxTestResult).GetProperties();
            properties.ToList().ForEach(x =>
            {
                if (x.CanWrite)
                {
                    var value = properties.Single(y => y.Name == x.Name).GetValue(result);
                    typeof(CxFilmTestResult).GetProperty(x.Name).SetValue(this, value);
                }
            });

            // A key such as "Thickness3(Å)" parses to index 2. A key containing the substring
            // without a parsable number makes the factory throw, and Double.Parse throws on a
            // value whose text is not a number.
            var thicknessstring = AdditionalParameters.Where(x => x.Key.Contains(THICKNESSSUBSTRING));
            foreach(var item in thicknessstring)
            {
                var index = factory.GetIndexThicknessString(item.Key);
                var value = Double.Parse(item.Value.ToString());
                // Passes false because these keys already sit in AdditionalParameters.
                SetThickness(index, value, false);
            }
        }

        public CxFilmTestResult(TestResult result)
        {
            MeanX = result.MeanX;
            MeanY = result.MeanY;
            X = result.X;
            Y = result.Y;

            Sequence = result.Sequence;

            MSE = result.MSE;
            GOF = result.GOF;
            R = result.R;
            WSSystemCordRz = result.Rz;
            Z = result.Z;
            RecipeName = result.RecipeName;
            RecipeType = result.RecipeType;

            ZFS = result.ZFS;

            // Wraps the source array without copying it. LayerCount is taken from the source
            // rather than raised through SetThickness, so no thickness keys are added to
            // AdditionalParameters here.
            Thickness = new Thickness(result.Thickness) ;
            LayerCount = result.LayerCount;
            Intensity = result.Intensity;

            IsAligned = result.IsAlignmented;

            Message = result.Message;
            Time = result.Time;
            Temperature = result.Temperature;
            PixXDifference = result.PixXDifference;
            PixYDifference = result.PixYDifference;

            CordXDifference = result.CordXDifference;
            CordYDifference = result.CordYDifference;

            FieldAlignment = result.FieldAlignment;
            AlignmentScore = result.AlignmentScore;

            BeforeAutoFocusFS = result.BeforAutoFousFS;
            BeforeAutoFocusZ = result.BeforAutoFousZ;
            AfterAutoFocusFS = result.AfterAutoFousFS;
            AfterAutoFocusZ = result.AfterAutoFousZ;
            // extra
            WSSystemCordX = result.WSSystemX;
            WSSystemCordY = result.WSSystemY;
        }

        public CxFilmTestResult(ResultClass result)
        {
            Sequence = result.Sequence;

            MeanX = result.WaferCordX;
            MeanY = result.WaferCordY;
            WSSystemCordX = result.WSSystemCordX;
            WSSystemCordY = result.WSSystemCordY;
            R = result.WaferStageR;
            WSSystemCordRz = result.WaferStageRz;
            Z = result.WaferStageZ;

            ZFS = result.FS;

            MSE = result.MSE;
            GOF = result.GOF;
            Intensity = result.Intensity;

            FieldAlignment = result.FieldAlignment;
            AlignmentScore = result.AlignmentScore;

            RecipeName = result.RecipeName;
            RecipeType = result.RecipeType;
            Time = result.Time;
            Message = result.Message;
            Temperature = result.ChamberTemperature;

            PixXDifference = result.PixXDifference;
            PixYDifference = result.PixYDifference;
            CordXDifference = result.CordXDifference;
            CordYDifference = result.CordYDifference;

            BeforeAutoFocusFS = result.BeforAutoFousFS;
            BeforeAutoFocusZ = result.BeforAutoFousZ;
            AfterAutoFocusFS = result.AfterAutoFousFS;
            AfterAutoFocusZ = result.AfterAutoFousZ;

            LayerCount = result.Layer;
            // Each dictionary key is used directly as a zero-based slot, so SetThickness raises
            // LayerCount to the highest key plus one and writes the thickness keys into
            // AdditionalParameters.
            foreach (var item in result.Thickness)
            {
                SetThickness(item.Key, item.Value);
            }
            foreach (var item in result.OCD)
            {
                AdditionalParameters.Add(item.Key, item.Value);
            }
            // Added after the OCD entries under a fixed key.
            AdditionalParameters.Add("SETemperature", result.SETemperature);

            // The N and K dictionaries are taken as given, without the per-entry copy that
            // DeepCopy makes.
            NParametersDic = result.N;
            KParametersDic = result.K;
        }
        /// <summary>
        /// Example: with LayerCount 2, SetThickness(4, 12.5) stores 12.5 in slot 4 and raises
        /// LayerCount to 5. A later SetThickness(0, ...) leaves LayerCount at 5, since the count
        /// only grows here.
        /// </summary>
        public void SetThickness(int index, double value, bool updateAdditionalParameters = true)
        {
            Thickness.SetThickness(index, value);
            if(LayerCount == null || LayerCount.Value < index + 1)
            {
                LayerCount = index + 1;
            }

            if(updateAdditionalParameters) UpdateThicknessAdditionalParameters(index);
        }

        private void UpdateThicknessAdditionalParameters(int index)
        {
            // Walks every slot of the backing array (100 by default), not only the one just
            // written. Keys for all layers below LayerCount are rewritten with current values,
            // slots never set report 0, and any key at or beyond LayerCount is removed.
            for(int i = 0; i < Thickness.Values.Count(); i++)
            {
                var thicknessstring = GetThicknessString(i); 

                if (i < LayerCount)
                {
                    if (AdditionalParameters.ContainsKey(thicknessstring))
                    {
                        AdditionalParameters[thicknessstring] = Thickness[i];
                    }
                    else
                    {
                        AdditionalParameters.Add(thicknessstring, Thickness[i]); 
                    }
                }
                else
                {
                    if (AdditionalParameters.ContainsKey(thicknessstring))
                    {
                        AdditionalParameters.Remove(thicknessstring);
                    }
                }
            }
        }

        /// <summary>
        /// Set directly by the copy constructors and raised by SetThickness; it bounds which
        /// thickness keys are kept and how many slots DeepCopy copies.
        /// </summary>
        [IncludeCxValue]
        [Display(Name = "Layer")]
        public int? LayerCount { get; set; }

        public bool? IsAligned { get; set; }

        /// <summary>
        /// Rebuilds the dictionaries so edits to the copy's AdditionalParameters or N and K entries
        /// do not reach this instance. Thickness is copied slot by slot because the copy starts
        /// with its own default array.
        /// </summary>
        public CxFilmTestResult DeepCopy()
        {
            var copy = new CxFilmTestResult 
            {
                WSSensorY = WSSensorY,
                WSSensorX = WSSensorX,
                WSSensorRz = WSSensorRz,
                WSSensorYBeforeFieldAlignment = WSSensorYBeforeFieldAlignment,
                WSSensorXBeforeFieldAlignment = WSSensorXBeforeFieldAlignment,
                WSSensorRzBeforeFieldAlignment = WSSensorRzBeforeFieldAlignment,
                WSSystemCordX = WSSystemCordX,
                WSSystemCordY = WSSystemCordY,
                WSSystemCordRz = WSSystemCordRz,
                AfterAutoFocusFS = AfterAutoFocusFS,
                AfterAutoFocusZ = AfterAutoFocusZ,
                AlignmentScore = AlignmentScore,
                Sequence = Sequence,
                Sigma = Sigma,
                MSE = MSE,
                LayerCount = LayerCount,
                ZFS = ZFS,
                CordXDifference = CordXDifference,
                CordYDifference = CordYDifference,
                PixXDifference = PixXDifference,
                PixYDifference = PixYDifference,
                PatternOrientation = PatternOrientation,
                Average = Average,
                BeforeAutoFocusFS = BeforeAutoFocusFS,
                BeforeAutoFocusZ = BeforeAutoFocusZ,
                GOF = GOF,
                Intensity = Intensity,
                R = R,
                FieldAlignment = FieldAlignment,
                IsAligned = IsAligned,
                Message = Message,
                RecipeName = RecipeName,
                RecipeType = RecipeType,
                MeanX = MeanX,
                MeanY = MeanY,
                X = X,
                Y = Y,
                Z = Z,
                Time = Time,
                Temperature = Temperature,
                AdditionalParameters = new Dictionary<string, object>(AdditionalParameters),
                NParametersDic = NParametersDic.ToDictionary(x => x.Key, x => new Dictionary<string, double>(x.Value)),
                KParametersDic = KParametersDic.ToDictionary(x => x.Key, x => new Dictionary<string, double>(x.Value))
            };
            // Runs only up to LayerCount; with a null LayerCount the comparison is false and no
            // slot is copied. The copy's array has 100 slots, so a LayerCount above that throws.
            // False is passed because AdditionalParameters was already copied.
            for (int i = 0; i < LayerCount; i++)
                copy.SetThickness(i, Thickness[i], false);
            return copy;
        }

        /// <summary>
        /// Reads nothing from this instance; returns a new result with zero numbers, "Unknown" text
        /// fields, FieldAlignment true and LayerCount 0.
        /// </summary>
        public CxFilmTestResult GetEmptyMessage()
        {
            return new CxFilmTestResult
            {
                MeanX = 0.0,
                MeanY = 0.0,
                X = 0.0,
                Y = 0.0,
                Z = 0.0,
                R = 0.0,
                WSSensorY = 0.0,
                WSSensorRz = 0.0,
                WSSensorX = 0.0,
                WSSensorYBeforeFieldAlignment = 0.0,
                WSSensorRzBeforeFieldAlignment = 0.0,
                WSSensorXBeforeFieldAlignment = 0.0,
                WSSystemCordX = 0.0,
                WSSystemCordY = 0.0,
                WSSystemCordRz = 0.0,
                AfterAutoFocusFS = 0.0,
                AfterAutoFocusZ = 0.0,
                AlignmentScore = 0.0,
                Sequence = "Unknown",
                Sigma = 0.0,
                MSE = 0.0,
                ZFS = 0.0,
                CordXDifference = 0.0,
                CordYDifference = 0.0,
                PixXDifference = 0.0,
                PixYDifference = 0.0,
                PatternOrientation = 0.0,
                Average = 0.0,
                BeforeAutoFocusFS = 0.0,
                BeforeAutoFocusZ = 0.0,
                GOF = 0.0,
                Intensity = 0.0,
                FieldAlignment = true,
                Message = "",
                RecipeName = "Unknown",
                RecipeType = "Unknown",
                Time = "Unknown",
                Temperature = 0.0,
                GOFPercentage = 0.0,
                LayerCount = 0
            };
        }

        /// <summary>
        /// Extends the generic factory: after the base fills properties and AdditionalParameters
        /// from the name and value lists, each thickness entry is also placed into the Thickness
        /// array.
        /// </summary>
        private class CxFilmTestResultFactory : CxTestResultFactory<CxFilmTestResult>
        {
            public override CxFilmTestResult Create(LValue parameterNames, LValue parameterValues)
            {
                var result = base.Create(parameterNames, parameterValues);
                var thicknessstring = CxValueDictionary.Keys.Where(x => x.Contains(THICKNESSSUBSTRING));
                foreach (var item in thicknessstring)
                {
                    var index = GetIndexThicknessString(item);
                    // The cast needs the stored value to be a boxed double. Using the default true
                    // rewrites the thickness keys in AdditionalParameters from the array.
                    result.SetThickness(index, (double)CxValueDictionary[item].GetValue());
                }
                return result;
            }

            /// <summary>
            /// Strips the substring and the "(Å)" suffix and converts the one-based number to a
            /// zero-based index, so "Thickness1(Å)" gives 0. Anything left that is not an integer
            /// throws InvalidOperationException.
            /// </summary>
            internal int GetIndexThicknessString(string thickness)
            {
                var withoutName = thickness.Replace(THICKNESSSUBSTRING,"");
                var number = withoutName.Replace("(Å)", "");

                if(int.TryParse(number, out int index))
                {
                    return index - 1;
                }
                else throw new InvalidOperationException("Thickness string is invalid");
            }
        }

        /// <summary>
        /// Each call uses a new factory, so its CxValueDictionary is not shared between calls.
        /// </summary>
        public static CxFilmTestResult GetCxTestResult(LValue parameterNames, LValue parameterValues)
        {
            var factory = new CxFilmTestResultFactory();
            return factory.Create(parameterNames, parameterValues);
        }

        /// <summary>
        /// The inverse of GetIndexThicknessString: index 0 gives "Thickness1(Å)".
        /// </summary>
        string GetThicknessString(int index)
        {
            return $"{THICKNESSSUBSTRING}{index + 1}(Å)";
        }

        /// <summary>
        /// Index 0 with wavelength 500 gives "N1@500"; the K form below follows the same one-based
        /// pattern.
        /// </summary>
        public string GetThicknessNString(int index, int waveLength)
        {
            return $"N{index + 1}@{waveLength}";
        }
        public string GetThicknessKString(int index, int waveLength)
        {
            return $"K{index + 1}@{waveLength}";
        }
    }

}
