/*
 * Runs the upload of a report's CSV text against a live FTP server on the loopback address.
 * FtpServer starts the server as a child process, waits until its port accepts connections and
 * removes its temporary root when disposed. xUnit makes one server for the whole class, so each
 * test uploads under its own root directory to keep its files apart. Each test sets the equipment
 * variables and configuration and calls ToFtpHost. It then checks the server's folders for the
 * CSV, the dummy file and the directory layout, and the local FilmResult folder for files left
 * behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TALTALOR.Common.Base;
using TALTALOR.Common.ResultHandling;
using Xunit;

namespace ResultHandling.Tests
{
    /// <summary>A real FTP server (Debian's python3-pyftpdlib) on a free port of 127.0.0.1, with a temporary root.</summary>
    public sealed class FtpServer : IDisposable
    {
        public const string UserName = "tool";
        public const string Password = "secret";

        private readonly Process mProcess;

        public FtpServer()
        {
            Port = FreePort();
            Root = Directory.CreateTempSubdirectory("ftproot").FullName;
            // -w allows writing, -d makes the temporary folder the FTP root, and -u/-P set the one
            // login that ConfigureUpload passes on.
            mProcess = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p {Port} -w -d {Root} -u {UserName} -P {Password}")
            {
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });
            // Both output streams are read as they arrive, so the server never stalls on a full
            // pipe.
            mProcess.BeginErrorReadLine();
            mProcess.BeginOutputReadLine();

            // Polls about every 100 ms until a connection succeeds. After 100 failures, or once
            // the server has exited, the filter stops matching and the SocketException leaves the
            // constructor.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        break;
                }
                catch (SocketException) when (i < 100 && !mProcess.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public int Port { get; }

        /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose an unused port. It is read and released at once, so it
            // is free only as of that moment.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string Root { get; }

        public void Dispose()
        {
            mProcess.Kill();
            mProcess.WaitForExit();
            // The recursive delete also removes everything the tests uploaded.
            Directory.Delete(Root, true);
        }
    }

    public class FtpUploadTests : TestSupport, IClassFixture<FtpServer>
    {
        private const string Csv = "Seq,X(mm)\r\n1—1,1\r\n";
        private readonly FtpServer mServer;

        public FtpUploadTests(FtpServer server)
        {
            mServer = server;
            // A 14-character WaferID, a LotID and a PPID path; the tests below cut these into
            // directory and file names.
            SetVariables(("WaferID", "ABCDEF123456XY"), ("LotID", "AREA12DAY"), ("PPID", @"C:\Recipes\FILM01.rcp"));
        }

        private void ConfigureUpload(string needToUpload, string rootDirectory, string customer = "")
        {
            Configure("System.FTPServer.NeedToUpload=" + needToUpload,
                "System.FTPServer.IP=127.0.0.1:" + mServer.Port,
                "System.FTPServer.RootDirectory=" + rootDirectory,
                "System.FTPServer.UserName=" + FtpServer.UserName,
                "System.FTPServer.Password=" + FtpServer.Password,
                "System.FTPServer.ProcessID=P100",
                "System.Customer=" + customer);
        }

        private string ServerPath(params string[] parts)
        {
            // Maps remote directory names to the local folder under the server's root.
            return Path.Combine(new[] { mServer.Root }.Concat(parts).ToArray());
        }

        private static bool LocalFilesLeft(string prefix)
        {
            // A missing FilmResult folder counts as nothing left.
            return Directory.Exists(Global.FilmResultDirectory) && Directory.GetFiles(Global.FilmResultDirectory, prefix + "*").Any();
        }

        [Fact]
        public void ToFtpHost_UploadsCsvIntoLotAndWaferDirectories_AndDummyFile()
        {
            ConfigureUpload("true", "/data");

            new TestReport().ToFtpHost(Csv, false);

            // WaferID ABCDEF123456XY is split 6 + 3 + 3 + 2 into nested folders under the root and
            // the ProcessID. The 14 digits in the file name fit Global.DateStringFormat.
            var csv = Directory.GetFiles(ServerPath("data", "P100", "ABCDEF", "123", "456", "XY")).Single();
            Assert.Matches(@"ABCDEF123456_XY_\d{14}\.csv$", csv);
            // The uploaded file holds the CSV text with one line end added.
            Assert.Equal(Csv + Environment.NewLine, File.ReadAllText(csv));
            Assert.Matches(@"ABCDEF123456_XY_\d{14}\.dmy_tmp$", Directory.GetFiles(ServerPath("data", "P100", "dummy")).Single());
            Assert.False(LocalFilesLeft("ABCDEF123456_XY_"));
        }

        [Fact]
        public void ToFtpHost_ForKMSyvotix_UploadsIntoAreaMonthDayDirectories()
        {
            ConfigureUpload("true", "/km", "KM_SYVOTIX");

            new TestReport().ToFtpHost(Csv, false);

            // With this customer, LotID AREA12DAY is split into AREA, 12 and DAY. The file name
            // joins lot, wafer and the PPID's file name without folder or extension.
            var csv = Directory.GetFiles(ServerPath("km", "P100", "AREA", "12", "DAY")).Single();
            Assert.Matches(@"AREA12DAY_ABCDEF123456XY_FILM01_\d{14}_SE\.csv$", csv);
            Assert.Equal(Csv + Environment.NewLine, File.ReadAllText(csv));
            Assert.Matches(@"AREA12DAY_ABCDEF123456XY_FILM01_\d{14}_SE\.dummy$", Directory.GetFiles(ServerPath("km", "P100", "dummy")).Single());
            Assert.False(LocalFilesLeft("AREA12DAY_"));
        }

        [Fact]
        public void ToFtpHost_WithShortLotIDAndWaferID_UploadsUnderNoDataDirectories()
        {
            ConfigureUpload("true", "/short");
            SetVariables(("WaferID", "W7"), ("LotID", "LOT1"));

            new TestReport().ToFtpHost(Csv, false);

            // LotID LOT1 and WaferID W7 are too short to split, so NoData, NAN and NAN are used
            // instead, and W7 still names the last folder.
            Assert.Matches(@"NoDataNANNAN_W7_\d{14}\.csv$", Directory.GetFiles(ServerPath("short", "P100", "NoData", "NAN", "NAN", "W7")).Single());
        }

        [Fact]
        public void ToFtpHost_WhenTheServerCannotBeReached_LeavesNoLocalFiles()
        {
            // The address points at a port nothing listens on. The call must still remove its
            // local copy.
            Configure("System.FTPServer.NeedToUpload=true", "System.FTPServer.IP=127.0.0.1:" + FtpServer.FreePort());

            new TestReport().ToFtpHost(Csv, false);

            Assert.False(LocalFilesLeft("ABCDEF123456_XY_"));
        }

        [Fact]
        public void ToFtpHost_WhenNotAskedTo_UploadsNothing()
        {
            ConfigureUpload("false", "/off");

            new TestReport().ToFtpHost(Csv, false);

            // With NeedToUpload false, not even the root folder is created.
            Assert.False(Directory.Exists(ServerPath("off")));
        }
    }
}
