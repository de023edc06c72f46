/*
 * Runs a points CSV through the result handling and prints what it produced. It first stores the
 * wafer, lot and recipe IDs and four empty report entries in Global.DVMap. Each non-blank line
 * then becomes one point, saved value by value and reported to the UI and host. After the last
 * point, the totals are sent and saved. The newest CSV in the result folder and the "TotalReport"
 * entry read back from DVMap are printed, and the CSV text is passed to a TestReport for upload.
 */
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Value;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TALTALOR.Common.Base;
using TALTALOR.Common.ResultHandling;
using DataType = TALTALOR.Common.ResultHandling.IResultInterface.DataType;

namespace TALTALOR.Common.ResultHandling.Example
{
    /// <summary>
    /// Runs one wafer's measured points through the result handling, as the equipment controller does:
    /// each point is saved value by value and sent to the UI and the host, then the wafer's total is sent,
    /// saved to CSV and uploaded to the FTP server when Configuration.txt asks for it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only the points file is required; a missing wafer, lot or recipe argument falls back
            // to a sample value.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example POINTS.csv [WAFER_ID [LOT_ID [PPID]]]  (a line a point: X,Y,Z,FS,MSE,GOF,thickness per layer)");
                return 1;
            }

            SetVariable("WaferID", args.Length > 1 ? args[1] : "SAMPLE12345601");
            SetVariable("LotID", args.Length > 2 ? args[2] : "SAMPLE123456");
            SetVariable("PPID", args.Length > 3 ? args[3] : @"C:\Recipes\FILM_OX2.rcp");
            foreach (string name in new[] { "SinglePointResult", "TotalResult", "SinglePointReport", "TotalReport" })
                SetVariable(name, null);

            IResultInterface results = new IResultInterface();
            results.ReadResultConfiguration();

            // Whitespace-only lines are skipped. Every field of any other line must parse as an
            // invariant-culture number or double.Parse throws, and fewer than six fields throws on
            // the index.
            foreach (string line in File.ReadAllLines(args[0]).Where(x => x.Trim().Length > 0))
            {
                double[] values = line.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                results.SavaDataByType(DataType.WaferCordX, values[0]);
                results.SavaDataByType(DataType.WaferCordY, values[1]);
                results.SavaDataByType(DataType.WaferStageZ, values[2]);
                results.SavaDataByType(DataType.FS, values[3]);
                results.SavaDataByType(DataType.MSE, values[4]);
                results.SavaDataByType(DataType.GOF, values[5]);
                // Fields from the seventh on become layers numbered from 0:
                // "1,2,3,4,5,6,100.5,200.25" gives {0: 100.5, 1: 200.25}, and a six-field line
                // gives an empty dictionary.
                results.SavaDataByType(DataType.Thickness, values.Skip(6).Select((x, i) => (x, i)).ToDictionary(x => x.i, x => x.x));

                results.SendSinglePointReportToUI();
                results.SendSinglePointReportToHost();
            }

            results.SendTotalReportToUI();
            results.SendTotalReportToHost();
            results.SaveTotalReportToCSV();

            // Takes the most recently written CSV in the folder; Last throws if the folder holds
            // no CSV.
            FileInfo csvFile = new DirectoryInfo(Global.FilmResultDirectory).GetFiles("*.csv").OrderBy(x => x.LastWriteTimeUtc).Last();
            string csv = File.ReadAllText(csvFile.FullName);
            Console.WriteLine("CSV report: " + csvFile.FullName);
            Console.WriteLine(csv);

            Console.WriteLine("Total host report:");
            // Each entry is a list of a name and a list of values, printed as "name: v1, v2".
            foreach (LValue entry in ((LValue)Global.DVMap["TotalReport"].Value).Value)
            {
                Console.WriteLine(((AValue)entry.Value[0]).Value + ": " + string.Join(", ", ((LValue)entry.Value[1]).Value.Select(x => x.GetValue())));
            }

            new TestReport().ToFtpHost(csv, false);
            return 0;
        }

        private static void SetVariable(string name, object value)
        {
            // Overwrites any entry already held under the same name.
            Global.DVMap[name] = new Variable { Value = value };
        }
    }
}
