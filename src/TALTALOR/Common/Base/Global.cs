using Cimetrix.CimControlFramework.Data;
using System;
using System.Collections.Generic;
using System.IO;

namespace TALTALOR.Common.Base
{
    public static class Global
    {
        /// <summary>The equipment's data variables by name (WaferID, LotID, PPID, ...), added by the tool.</summary>
        public static Dictionary<string, Variable> DVMap = new Dictionary<string, Variable>();

        /// <summary>The folder FilmResult beside the running program, ending with a path separator.</summary>
        public static readonly string FilmResultDirectory = Path.Combine(AppContext.BaseDirectory, "FilmResult") + Path.DirectorySeparatorChar;

        public const string DateStringFormat = "yyyyMMddHHmmss";
    }

    public enum MachineSeries
    {
        LONGEN,
        CL,
        CCL
    }

    public enum ProcessMode
    {
        Unpatterned_Mapping,
        Patterned_Mapping
    }

    public enum MeasureType
    {
        Thickness,
        OCD
    }
}
