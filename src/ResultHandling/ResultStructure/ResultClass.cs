using System.Collections.Generic;

namespace TALTALOR.Common.ResultHandling
{
    public class ResultClass
    {

        public string Sequence { get; set; }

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

        public double PixXDifference { get; set; }
        public double PixYDifference { get; set; }
        public double CordXDifference { get; set; }
        public double CordYDifference { get; set; }
        public double BeforAutoFousZ { get; set; }
        public double BeforAutoFousFS { get; set; }
        public double AfterAutoFousZ { get; set; }
        public double AfterAutoFousFS { get; set; }
        public double N { get; set; }
        public double K { get; set; }
        public string RecipeName { get; set; }
        public string RecipeType { get; set; }
        
        public Dictionary<int, double> ThicknessResults { get; set; } = new Dictionary<int, double>();
        public Dictionary<string, double> OCDResults { get; set; } = new Dictionary<string, double>();

        public string Time { get; set; } = "";

        public bool FieldAlignment { get; set; } = true;
        public double AlignmentScore { get; set; } = 0.0;
    }
}
