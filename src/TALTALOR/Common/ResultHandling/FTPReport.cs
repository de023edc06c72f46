/*
 * Writes a result text to a local CSV file plus an empty marker file, uploads both to an FTP
 * server, then deletes the local copies. The constructor stores the content and reads once whether
 * uploading is enabled. Executor picks one of two naming schemes from the customer parameter, and
 * that scheme's save method fills four ref strings (local file, local marker, remote file
 * directory, remote marker directory) that UploadToFTPServer then uses. Lot, wafer and recipe IDs
 * come from Global.DVMap and are padded or swapped for fallbacks so the directory slicing never
 * runs past their ends. Failures are logged, never rethrown.
 */
using TALTALOR.Common.Base;
using TALTALOR.Common.FTP;
using TALTALOR.Common.Logging;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace TALTALOR.Common.ResultHandling
{
    public class FTPReport
    {
        private const string _source = "ResultFileHandler";

        /// <summary>
        /// Stays false if the configuration read in the constructor throws, in which case Executor
        /// does nothing.
        /// </summary>
        private bool _needUpload;
        /// <summary>
        /// Set by both directory builders and set again by UploadToFTPServer before it is logged.
        /// </summary>
        private string _FTPServerRootDirectory = "";
        /// <summary>
        /// Set only in UploadToFTPServer, so the log in KMBOE_GetFTPDirectory shows whatever an
        /// earlier Executor call on this instance left, or an empty string.
        /// </summary>
        private string _FTPServerIP = "";
        private string _userName = "";
        private string _password = "";
        private string _NewContent;
        /// <summary>
        /// Joined directly to the lot ID when building file names, with no separator inserted.
        /// </summary>
        private string _localDirectory = Global.FilmResultDirectory;

        /// <summary>
        /// Selects the ID correction rules in ParseLotIDAndWaferID; the KMBOE parser takes it but
        /// never reads it.
        /// </summary>
        public bool mIsRemote = false;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resultContent"></param>
        /// <param name="isRemote"></param>
        public FTPReport(string resultContent, bool isRemote)
        {
            try
            {
                _NewContent = resultContent;
                mIsRemote = isRemote;
                _needUpload = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<bool>("System.FTPServer.NeedToUpload", false);
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, _source, ex.StackTrace + ex.Message);
            }
        }

        public void Executor()
        {
            try
            {
                if (_needUpload)
                {
                    // Filled by the chosen save method and passed unchanged to the upload.
                    string fileName = "", dummyName = "", fileDirectory = "", dummyDirectory = "";
                    // Exact, case-sensitive match; any other value, including the empty default,
                    // takes the general scheme.
                    if (ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.Customer", "") == "KM_SYVOTIX")
                    {
                        KMBOE_SaveFileTemp(ref fileName, ref dummyName, ref fileDirectory, ref dummyDirectory);
                    }
                    else
                    {
                        SaveFileTemp(ref fileName, ref dummyName, ref fileDirectory, ref dummyDirectory);
                    }
                    // Still runs when the save method's own catch swallowed a write error, so the
                    // upload then works on whatever files exist.
                    UploadToFTPServer(fileName, dummyName, fileDirectory, dummyDirectory);
                }
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, _source, ex.StackTrace + ex.Message);
            }
        }

        private void SaveFileTemp(ref string fileName, ref string dummyName, ref string fileDirectory, ref string dummyDirectory)
        {
            string lotID = "";
            string waferID = "";
            // Must run before GetFTPDirectory because the directory is built from the corrected
            // IDs.
            ParseLotIDAndWaferID(mIsRemote, ref lotID, ref waferID);
            GetFTPDirectory(lotID, waferID, ref fileDirectory, ref dummyDirectory);

            if (!Directory.Exists(_localDirectory))
            {
                Directory.CreateDirectory(_localDirectory);
            }

            // Gives names such as lot_wafer_timestamp; two calls within the same timestamp produce
            // the same name.
            string filmName = _localDirectory + lotID + "_" + waferID + "_" + DateTime.Now.ToString(Global.DateStringFormat);
            fileName = filmName + ".csv";
            dummyName = filmName + ".dmy_tmp";

            try
            {
                Log.WriteIfEnabled(LogCategory.Debug, _source, "Temp result file : " + fileName + ".");
                // CreateNew throws if the file already exists; that error is caught below and
                // logged at Info, and the upload still proceeds.
                using (StreamWriter sw = new StreamWriter(new FileStream(fileName, FileMode.CreateNew), Encoding.UTF8))
                {
                    sw.WriteLine(_NewContent);
                    sw.Close();
                }
                Log.WriteIfEnabled(LogCategory.Debug, _source, "Temp dummy file : " + dummyName + ".");
                // The marker file is written empty and only after the CSV, and it is uploaded in
                // the same order.
                using (StreamWriter sw = new StreamWriter(new FileStream(dummyName, FileMode.CreateNew), Encoding.UTF8))
                {
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Info, _source, ex.Message);
            }
        }
        private void UploadToFTPServer(string fileName, string dummyName, string fileDirectory, string dummyDirectory)
        {
            try
            {
                // All FTP settings are reread on every upload, so configuration changes apply to
                // the next result.
                _FTPServerIP = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.IP", "10.48.14.61");
                _FTPServerRootDirectory = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.RootDirectory", "/dfsdata/front/data");
                _userName = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.UserName", "ftpuser");
                _password = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.Password", "<FTP_PASSWORD>");
                Log.Write(LogCategory.Debug, _source, "IP :" + _FTPServerIP + ", RootDirectory : " + _FTPServerRootDirectory);
                FTPHelper ftp = new FTPHelper(_FTPServerIP, _userName, _password);
                // The CSV goes to the lot/wafer directory, the marker to the shared dummy
                // directory.
                ftp.FtpUpload(fileName, fileDirectory);
                ftp.FtpUpload(dummyName, dummyDirectory);
            }
            catch (Exception ex)
            {
                Log.Write(LogCategory.Error, _source, ex.Message);
                Log.Write(LogCategory.Error, _source, "Result file :" + fileName + ", upload to ftp server failed.");
            }
            finally
            {
                try
                {
                    // Runs whether or not the upload succeeded, so a failed upload leaves no local
                    // copy; File.Delete does not throw for a missing file, and other delete errors
                    // are ignored.
                    File.Delete(fileName);
                    File.Delete(dummyName);
                }
                catch (Exception)
                {
                }
            }
        }

        private void ParseLotIDAndWaferID(bool isRemoteMode, ref string lotID, ref string waferID)
        {
            try
            {
                // A missing key or non-string value throws and falls to the fallback.
                lotID = (string)((Variable)Global.DVMap["LotID"]).Value;
            }
            catch
            {
                // The fallback is exactly 12 characters, so GetFTPDirectory can always slice it.
                lotID = "NoDataNANNAN";
                Log.Write(LogCategory.DebugAndFile, _source, "System message: lotID is null.");
            }
            try
            {
                waferID = (string)((Variable)Global.DVMap["WaferID"]).Value;
            }
            catch
            {
                Log.Write(LogCategory.DebugAndFile, _source, "System message: waferID is null.");
                waferID = "NA";
            }


            Log.Write(LogCategory.Info, _source, "System message: Receive WafeID is " + waferID + ", LotID is " + lotID + ".");
            if (isRemoteMode == true)
            {

                // A 14-character wafer ID carries both parts: "ABCDEFGHIJKL01" becomes lot
                // "ABCDEFGHIJKL" and wafer "01", replacing whatever LotID held.
                if (waferID.Length == 14)
                {
                    lotID = waferID.Substring(0, 12);
                    waferID = waferID.Substring(12, 2);
                }
                else if (lotID.Length < 12 || waferID.Length < 2)
                {
                    Log.Write(LogCategory.Info, _source, "WaferID 's length is not 14.");
                    lotID = "NoDataNANNAN";
                    waferID = "NA";
                }
            }
            else
            {
                if (waferID.Length == 14)
                {
                    lotID = waferID.Substring(0, 12);
                    waferID = waferID.Substring(12, 2);
                }
                else
                {
                    if (lotID.Length < 12)
                    {
                        Log.Write(LogCategory.Info, _source, "LotID 's length is less than 12.");
                        lotID = "NoDataNANNAN";
                    }
                    if (waferID.Length < 2)
                    {
                        Log.Write(LogCategory.Info, _source, "WaferID 's length is less than 2.");
                        waferID = "NA";
                    }
                }
            }
            Log.Write(LogCategory.DebugAndFile, _source, "After Modify: WafeID is " + waferID + ", LotID is " + lotID + ".");
        }
        /// <summary>
        /// lotID and waferID are copies, so the replacements here change only the directory, not
        /// the local file name built by the caller.
        /// </summary>
        private void GetFTPDirectory(string lotID, string waferID, ref string targetDirectory, ref string dummyDirectory)
        {
            _FTPServerRootDirectory = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.RootDirectory", "/dfsdata/front/data");
            String ProcessID = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.ProcessID", "A1001");
            if (string.IsNullOrEmpty(waferID))
            {
                waferID = "NA";
                Log.Write(LogCategory.Error, _source, "Upload to ftp server failed. WaferID is null.");
            }

            if (string.IsNullOrEmpty(lotID))
            {
                lotID = "NoDataNANNAN";
                Log.Write(LogCategory.Error, _source, "Upload to ftp server failed. LotID is null.");
            }
            else if (lotID.Length < 12)
            {
                Log.Write(LogCategory.Error, _source, "Upload to ftp server failed. LotID 's length is " + lotID.Length + " not enough.");
                lotID = "NoDataNANNAN";
            }
            // Only the first 12 characters are used: lot "ABCDEFGHIJKL" gives
            // ".../ProcessID/ABCDEF/GHI/JKL/wafer/", and any further characters are dropped.
            string lot1 = lotID.Substring(0, 6);
            string lot2 = lotID.Substring(6, 3);
            string lot3 = lotID.Substring(9, 3);
            targetDirectory = _FTPServerRootDirectory + "/" + ProcessID + "/" + lot1 + "/" + lot2 + "/" + lot3 + "/" + waferID + "/";
            // One shared marker directory per ProcessID, independent of lot and wafer.
            dummyDirectory = _FTPServerRootDirectory + "/" + ProcessID + "/dummy/";

        }

        private void KMBOE_SaveFileTemp(ref string fileName, ref string dummyName, ref string fileDirectory, ref string dummyDirectory)
        {
            string lotID = "";
            string waferID = "";
            string recipeID = "";
            KMBOE_ParseLotIDAndWaferID(mIsRemote, ref lotID, ref waferID, ref recipeID);
            KMBOE_GetFTPDirectory(lotID, waferID, ref fileDirectory, ref dummyDirectory);

            if (!Directory.Exists(_localDirectory))
            {
                Directory.CreateDirectory(_localDirectory);
            }

            // Differs from the general scheme by adding the recipe ID and an "_SE" suffix, and by
            // using a ".dummy" extension.
            string filmName = _localDirectory + lotID + "_" + waferID + "_" + recipeID + "_" + DateTime.Now.ToString(Global.DateStringFormat) + "_SE";
            fileName = filmName + ".csv";
            dummyName = filmName + ".dummy";

            try
            {
                Log.WriteIfEnabled(LogCategory.Debug, _source, "Temp result file : " + fileName + ".");
                using (StreamWriter sw = new StreamWriter(new FileStream(fileName, FileMode.CreateNew), Encoding.UTF8))
                {
                    sw.WriteLine(_NewContent);
                    sw.Close();
                }
                Log.WriteIfEnabled(LogCategory.Debug, _source, "Temp dummy file : " + dummyName + ".");
                // The empty block still creates the file; disposing the writer closes it with
                // nothing written.
                using (StreamWriter sw = new StreamWriter(new FileStream(dummyName, FileMode.CreateNew), Encoding.UTF8))
                {

                }
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Info, _source, ex.Message);
            }
        }
        private void KMBOE_ParseLotIDAndWaferID(bool isRemoteMode, ref string lotID, ref string waferID, ref string recipeID)
        {
            try
            {
                lotID = (string)((Variable)Global.DVMap["LotID"]).Value;
            }
            catch
            {
                // This scheme's lot fallback is 9 characters, matching the 9 characters
                // KMBOE_GetFTPDirectory slices.
                lotID = "NoDataNAN";
                Log.Write(LogCategory.DebugAndFile, _source, "System message: lotID is null.");
            }
            try
            {
                waferID = (string)((Variable)Global.DVMap["WaferID"]).Value;
            }
            catch
            {
                Log.Write(LogCategory.DebugAndFile, _source, "System message: waferID is null.");
                waferID = "NoDataNANAN";
            }
            try
            {
                string strPPID = (string)((Variable)Global.DVMap["PPID"]).Value;
                // Keeps the last backslash-separated segment and drops its last four characters:
                // "C:\Recipes\ABC.rcp" becomes "ABC".
                strPPID = strPPID.Split('\\').Last();
                // A segment shorter than four characters makes Substring throw, giving recipe
                // "NA".
                recipeID = strPPID.Substring(0, strPPID.Length - 4);
            }
            catch
            {
                Log.Write(LogCategory.DebugAndFile, _source, "System message: recipeID is null.");
                recipeID = "NA";
            }
            Log.Write(LogCategory.Info, _source, "System message: Receive WafeID is " + waferID + ", LotID is " + lotID + ", RecipeID is " + recipeID + ".");
            // Short lot IDs are padded with "X" up to 9 characters: "AB12" becomes "AB12XXXXX",
            // and an empty string becomes nine X's.
            if (lotID.Length < 9)
            {
                Log.Write(LogCategory.Info, _source, "LotID 's length is not 9.");
                int lotIDLength = lotID.Length;
                for (int i = 0; i < 9 - lotIDLength; i++)
                {
                    lotID = lotID + "X";
                }
            }
            Log.Write(LogCategory.DebugAndFile, _source, "After Modify: WafeID is " + waferID + ", LotID is " + lotID + ".");
        }
        /// <summary>
        /// Because the parser pads lot IDs to at least 9 characters, the length fallback here is
        /// reached only when the ID arrives some other way.
        /// </summary>
        private void KMBOE_GetFTPDirectory(string lotID, string waferID, ref string targetDirectory, ref string dummyDirectory)
        {
            _FTPServerRootDirectory = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.RootDirectory", "/dfsdata/front/data");
            Log.Write(LogCategory.Debug, _source, "IP :" + _FTPServerIP + ", RootDirectory : " + _FTPServerRootDirectory);
            String ProcessID = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("System.FTPServer.ProcessID", "A1001");
            if (string.IsNullOrEmpty(waferID))
            {
                waferID = "NoDataNANAN";
                Log.Write(LogCategory.Error, _source, "Upload to ftp server failed. WaferID is null.");
            }

            if (string.IsNullOrEmpty(lotID))
            {
                lotID = "NoDataNAN";
                Log.Write(LogCategory.Error, _source, "Upload to ftp server failed. LotID is null.");
            }
            else if (lotID.Length < 9)
            {
                Log.Write(LogCategory.Error, _source, "Upload to ftp server failed. LotID 's length is " + lotID.Length + " not enough.");
                lotID = "NoDataNAN";
            }
            // Takes the first 9 characters as 4/2/3 segments: "AB12XXXXX" gives
            // ".../ProcessID/AB12/XX/XXX/"; the wafer ID is checked but not used in this path.
            string area = lotID.Substring(0, 4);
            string month = lotID.Substring(4, 2);
            string day = lotID.Substring(6, 3);
            targetDirectory = _FTPServerRootDirectory + "/" + ProcessID + "/" + area + "/" + month + "/" + day + "/";
            dummyDirectory = _FTPServerRootDirectory + "/" + ProcessID + "/dummy/";
        }
    }
}
