using System;
using System.Collections.Generic;
using System.Linq;

namespace TALTALOR.Common.Base
{
    public static class MathLib
    {
        /// <summary>
        /// Sample standard deviation (n - 1); 0 for fewer than two values.
        /// </summary>
        public static double CalculateStdDev(List<double> values)
        {
            if (values.Count < 2)
                return 0;

            double average = values.Average();
            return Math.Sqrt(values.Sum(x => (x - average) * (x - average)) / (values.Count - 1));
        }

        /// <summary>
        /// Max, min, average, standard deviation, range, uniformity (range / (2 * average))
        /// and %Std (standard deviation / average) of the values.
        /// </summary>
        public static void GetStatisticalResults(List<double> values, ref double max, ref double min, ref double average,
            ref double stdDev, ref double range, ref double uniformity, ref double stdPercent)
        {
            max = values.Max();
            min = values.Min();
            average = values.Average();
            stdDev = CalculateStdDev(values);
            range = max - min;
            uniformity = range / (2 * average);
            stdPercent = stdDev / average;
        }
    }
}
