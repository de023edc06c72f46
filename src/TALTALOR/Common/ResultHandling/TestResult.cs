/*
 * A flat record of one measurement point. Its thickness values sit in a fixed-length array and in
 * twenty numbered properties instead of keyed tables. The array and the numbered properties are
 * set separately; nothing here links them.
 */
namespace TALTALOR.Common.ResultHandling
{
    public class TestResult
    {

        public string Sequence { get; set; }

        public double MeanX { get; set; }
        public double MeanY { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double WSSystemX { get; set; }
        public double WSSystemY { get; set; }
        public double R { get; set; }
        public double Rz { get; set; }
        public double Z { get; set; }
        public double ZFS { get; set; }
        public double MSE { get; set; }
        public double GOF { get; set; }
        public int LayerCount { get; set; }
        public double Intensity { get; set; }
        public bool IsAlignmented { get; set; }
        public string Message { get; set; }
        public double Temperature { get; set; }
        public double Layer { get; set; }
        public double PixXDifference { get; set; }
        public double PixYDifference { get; set; }
        public double CordXDifference { get; set; }
        public double CordYDifference { get; set; }
        public double BeforAutoFousZ { get; set; }
        public double BeforAutoFousFS { get; set; }
        public double AfterAutoFousZ { get; set; }
        public double AfterAutoFousFS { get; set; }
        public string RecipeName { get; set; }
        public string RecipeType { get; set; }

        
        /// <summary>
        /// Holds 20 entries, at indexes 0 to 19. Writing index 20 or above throws
        /// IndexOutOfRangeException. A setter can replace it with an array of any length.
        /// </summary>
        public double[] Thickness { get; set; } = new double[20];

        /// <summary>
        /// Twenty independent values, each 0.0 by default. Setting one of them leaves the Thickness
        /// array unchanged, and the reverse holds too.
        /// </summary>
        public double ThicknessInfo1 { get; set; } = 0.0;
        public double ThicknessInfo2 { get; set; } = 0.0;
        public double ThicknessInfo3 { get; set; } = 0.0;
        public double ThicknessInfo4 { get; set; } = 0.0;
        public double ThicknessInfo5 { get; set; } = 0.0;
        public double ThicknessInfo6 { get; set; } = 0.0;
        public double ThicknessInfo7 { get; set; } = 0.0;
        public double ThicknessInfo8 { get; set; } = 0.0;
        public double ThicknessInfo9 { get; set; } = 0.0;
        public double ThicknessInfo10 { get; set; } = 0.0;
        public double ThicknessInfo11 { get; set; } = 0.0;
        public double ThicknessInfo12 { get; set; } = 0.0;
        public double ThicknessInfo13 { get; set; } = 0.0;
        public double ThicknessInfo14 { get; set; } = 0.0;
        public double ThicknessInfo15 { get; set; } = 0.0;
        public double ThicknessInfo16 { get; set; } = 0.0;
        public double ThicknessInfo17 { get; set; } = 0.0;
        public double ThicknessInfo18 { get; set; } = 0.0;
        public double ThicknessInfo19 { get; set; } = 0.0;
        public double ThicknessInfo20 { get; set; } = 0.0;


        /// <summary>
        /// Empty string by default rather than null, so string operations on an unset time do not
        /// throw.
        /// </summary>
        public string Time { get; set; } = "";

        /// <summary>
        /// Together with the 0.0 score, this makes a record without alignment data read as aligned
        /// with zero score.
        /// </summary>
        public bool FieldAlignment { get; set; } = true;
        public double AlignmentScore { get; set; } = 0.0;
    }
}
