/*
 * Gives tests a shared base that resets the configuration file beside the test program and
 * Global.DVMap before and after each test. Helpers then write configuration lines, set data
 * variables, and build film points the way the UI does. Other helpers read a host report back as a
 * name-to-values dictionary, text lists or a single number.
 */
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALTALOR.Common.Base;
using TALTALOR.Common.ResultHandling;
using Xunit;

// The tests share static state (Global.DVMap, the configuration file beside the test program).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ResultHandling.Tests
{
    /// <summary>Each test starts with an empty configuration file and an empty Global.DVMap.</summary>
    public abstract class TestSupport : IDisposable
    {
        private static readonly string ConfigurationFile = Path.Combine(AppContext.BaseDirectory, "Configuration.txt");

        protected TestSupport()
        {
            // Calling with no lines leaves an empty file, so no earlier test's settings carry
            // over.
            Configure();
            Global.DVMap.Clear();
        }

        public virtual void Dispose()
        {
            File.Delete(ConfigurationFile);
            Global.DVMap.Clear();
        }

        protected static void Configure(params string[] lines)
        {
            File.WriteAllLines(ConfigurationFile, lines);
        }

        protected static void SetVariables(params (string Name, object Value)[] variables)
        {
            foreach (var variable in variables)
                Global.DVMap[variable.Name] = new Variable { Value = variable.Value };
        }

        protected static LValue CxList(IEnumerable<object> values)
        {
            return new LValue(values.Select(CxValue.Create));
        }

        /// <summary>A film point built as the UI builds it, from names and values.</summary>
        protected static CxFilmTestResult FilmPoint(string sequence, double x, double mse, double gof, params double[] thickness)
        {
            var names = new List<object> { "Sequence", "MeanX", "MeanY", "Z", "MSE", "RecipeName" };
            // With x = 5, MeanY is 15 and Z is 0.5, which keeps each coordinate distinct.
            var values = new List<object> { sequence, x, x + 10, x / 10, mse, "RCP1" };
            for (int i = 0; i < thickness.Length; i++)
            {
                // Thickness names are one-based, so three values give Thickness1(Å) through
                // Thickness3(Å).
                names.Add("Thickness" + (i + 1) + "(Å)");
                values.Add(thickness[i]);
            }
            var point = CxFilmTestResult.GetCxTestResult(CxList(names), CxList(values));
            // GOF is not among the names and values, so it is set on the built point afterwards.
            point.GOF = gof;
            return point;
        }

        /// <summary>A host report's entries: name and its list of values.</summary>
        protected static Dictionary<string, LValue> Entries(LValue report)
        {
            // Each entry is a two-item list: a text name, then a list of values; a repeated name
            // makes ToDictionary throw.
            return report.Value.Cast<LValue>().ToDictionary(x => ((AValue)x.Value[0]).Value, x => (LValue)x.Value[1]);
        }

        protected static List<string> Texts(LValue values)
        {
            return values.Value.Select(x => ((AValue)x).Value).ToList();
        }

        protected static double Number(LValue values)
        {
            // Single throws unless the list holds exactly one value.
            return double.Parse(Texts(values).Single());
        }
    }
}
