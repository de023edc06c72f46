/*
 * Uploads a local file to an FTP server through FtpWebRequest. The upload builds the target URI
 * one folder at a time and issues a make-directory request for each level before sending the file.
 * Every request comes from CreateRequest, which adds the stored credentials and binary mode. A
 * directory that already exists does not stop the upload.
 */
using System;
using System.IO;
using System.Net;

#pragma warning disable SYSLIB0014 // FtpWebRequest is obsolete, but it is the framework's own FTP client.

namespace TALTALOR.Common.FTP
{
    public class FTPHelper
    {
        private readonly string mIP;
        private readonly string mUserName;
        private readonly string mPassword;

        /// <param name="ip">The FTP server's address, which may carry a port (127.0.0.1:2121).</param>
        public FTPHelper(string ip, string userName, string password)
        {
            mIP = ip;
            mUserName = userName;
            mPassword = password;
        }

        /// <summary>
        /// Uploads the file, under its own name, into remoteDirectory, first creating the directories that are missing.
        /// </summary>
        public void FtpUpload(string localFile, string remoteDirectory)
        {
            string uri = "ftp://" + mIP;
            foreach (string folder in remoteDirectory.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                uri += "/" + folder;
                MakeDirectory(uri);
            }

            FtpWebRequest request = CreateRequest(uri + "/" + Path.GetFileName(localFile), WebRequestMethods.Ftp.UploadFile);
            using (Stream requestStream = request.GetRequestStream())
            using (FileStream fileStream = File.OpenRead(localFile))
            {
                fileStream.CopyTo(requestStream);
            }
            // The response is requested only after the request stream is closed; a failed transfer
            // is raised here as a WebException.
            using (request.GetResponse())
            {
            }
        }

        private void MakeDirectory(string uri)
        {
            try
            {
                // Only a 550 status is swallowed as an existing directory; any other WebException
                // propagates and ends the upload.
                using (CreateRequest(uri, WebRequestMethods.Ftp.MakeDirectory).GetResponse())
                {
                }
            }
            catch (WebException ex) when ((ex.Response as FtpWebResponse)?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                // The directory is there already.
            }
        }

        private FtpWebRequest CreateRequest(string uri, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Credentials = new NetworkCredential(mUserName, mPassword);
            // Binary mode sends the bytes unchanged, with no line-ending translation.
            request.UseBinary = true;
            return request;
        }
    }
}
