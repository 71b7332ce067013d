/*
 * Runs the built service as a separate process and checks it end to end over net.tcp. Each
 * ServiceRun gets a temporary folder, a config naming the loader folder and two ports, and an
 * event log kept in files, which Entry polls for message identifiers. Tests wait for CLS004, the
 * end of start, before calling the endpoints. The failure tests expect an error entry and the
 * process ending on its own.
 */
using Xunit;
using ZalvaRen.CimeraLoader.Server;

namespace Cimera_Loader_Service.Tests
{
    // Runs the built service under mono-service with a folder, ports, lock file and event log of its own.
    internal sealed class ServiceRun : global::System.IDisposable
    {
        /// <summary>
        /// A random name under the temp folder gives each run its own files.
        /// </summary>
        private readonly string mzFolder = global::System.IO.Path.Combine(global::System.IO.Path.GetTempPath(), global::System.IO.Path.GetRandomFileName());

        public ServiceRun(string rzLoaderDirectory, int rzPort)
        {
            Port = rzPort;
            // The caller picks Port, so a test can hand over a port it already holds; StreamPort
            // is always picked here.
            StreamPort = FreePort();
            global::System.IO.Directory.CreateDirectory(mzFolder + "/log");
            var lExe = global::System.IO.Path.Combine(mzFolder, "service.exe");
            // The assembly is copied so that the .config written next to the copy is the one the
            // runtime reads for it.
            global::System.IO.File.Copy(typeof(CimeraLoaderServerService).Assembly.Location, lExe);
            // Sets Loader_Directory, TCPPort and TCPStreamPort, the three settings the tests vary.
            global::System.IO.File.WriteAllText(lExe + ".config", "<configuration><appSettings><add key=\"Loader_Directory\" value=\"" + rzLoaderDirectory + "\"/><add key=\"TCPPort\" value=\"" + Port + "\"/><add key=\"TCPStreamPort\" value=\"" + StreamPort + "\"/></appSettings></configuration>");
            // --no-daemon keeps the service in the started Process so tests can wait for its exit;
            // -l names the lock file that Stop reads.
            var lStart = new global::System.Diagnostics.ProcessStartInfo("mono-service", "--no-daemon -l:" + mzFolder + "/lock " + lExe) { UseShellExecute = false };
            // Sends event log entries to files under log, which is where Entry looks.
            lStart.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + mzFolder + "/log";
            Process = global::System.Diagnostics.Process.Start(lStart);
        }

        public int Port { get; }

        public int StreamPort { get; }

        public global::System.Diagnostics.Process Process { get; }

        /// <summary>
        /// Binding port 0 lets the system pick an unused port; it is read back and released for the
        /// caller.
        /// </summary>
        public static int FreePort()
        {
            var lListener = new global::System.Net.Sockets.TcpListener(global::System.Net.IPAddress.Loopback, 0);
            lListener.Start();
            var lPort = ((global::System.Net.IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            return lPort;
        }

        // The text of the event log entry that holds rzId, once it is written.
        public string Entry(string rzId)
        {
            // Polls every 200 ms for up to 30 seconds, about 150 passes, and returns the whole
            // text of the first log file holding rzId.
            var lWatch = global::System.Diagnostics.Stopwatch.StartNew();
            while (lWatch.Elapsed.TotalSeconds < 30)
            {
                foreach (var lFile in global::System.IO.Directory.GetFiles(mzFolder + "/log", "*.log", global::System.IO.SearchOption.AllDirectories))
                {
                    var lText = global::System.IO.File.ReadAllText(lFile);
                    if (lText.Contains(rzId))
                    {
                        return lText;
                    }
                }

                global::System.Threading.Thread.Sleep(200);
            }

            throw new global::System.TimeoutException(rzId + " was not logged");
        }

        public void Stop()
        {
            // Passes the lock file's content, the service's process ID, to kill, which sends its
            // default termination signal. This waits only for kill itself, not for the service to
            // end.
            global::System.Diagnostics.Process.Start("kill", global::System.IO.File.ReadAllText(mzFolder + "/lock")).WaitForExit();
        }

        public void Dispose()
        {
            // A run that has already ended is not killed again; the folder with its config, lock
            // and log is removed either way.
            if (!Process.HasExited)
            {
                Process.Kill();
            }

            global::System.IO.Directory.Delete(mzFolder, true);
        }
    }

    public class ServiceTests
    {
        private static void AssertEntry(string rzEntry, global::System.Diagnostics.EventLogEntryType rzType, string rzText)
        {
            // Entries hold the type as a number, so Information is matched as 4 and Error as 1.
            Assert.Contains("EntryType: " + (int)rzType, rzEntry);
            Assert.Contains(rzText, rzEntry);
        }

        private static T Client<T>(int rzPort, string rzPath, global::System.ServiceModel.TransferMode rzMode)
        {
            // Security is off, and the limits are raised to int.MaxValue because the 100,000-byte
            // test file is over the default 65,536-byte message limit.
            var lBinding = new global::System.ServiceModel.NetTcpBinding { Security = { Mode = global::System.ServiceModel.SecurityMode.None }, TransferMode = rzMode, MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = { MaxStringContentLength = int.MaxValue } };
            return new global::System.ServiceModel.ChannelFactory<T>(lBinding, "net.tcp://localhost:" + rzPort + rzPath).CreateChannel();
        }

        private static byte[] Download(int rzPort, string rzRelativePath)
        {
            // Downloads go to the streamed endpoint on StreamPort, and the reply stream is copied
            // whole into memory.
            using (var lStream = Client<IDownloadFiles>(rzPort, "/CimeraLoaderServerStream", global::System.ServiceModel.TransferMode.Streamed).DownloadFile(rzRelativePath))
            using (var lCopy = new global::System.IO.MemoryStream())
            {
                lStream.CopyTo(lCopy);
                return lCopy.ToArray();
            }
        }

        private static string LoaderDirectory()
        {
            var lDirectory = global::System.IO.Path.Combine(global::System.IO.Path.GetTempPath(), global::System.IO.Path.GetRandomFileName());
            global::System.IO.Directory.CreateDirectory(lDirectory + "/sub");
            // Ten bytes, the length that MissingFileGivesAFaultAndTheServiceGoesOn expects.
            global::System.IO.File.WriteAllText(lDirectory + "/a.txt", "first file");
            var lBytes = new byte[100000];
            // The fixed seed 7 gives the same bytes on each run.
            new global::System.Random(7).NextBytes(lBytes);
            global::System.IO.File.WriteAllBytes(lDirectory + "/sub/b.bin", lBytes);
            return lDirectory;
        }

        [Fact]
        public void StartListDownloadStop()
        {
            var lDirectory = LoaderDirectory();
            using (var lRun = new ServiceRun(lDirectory, ServiceRun.FreePort()))
            {
                // The start message must name the chosen port and folder.
                AssertEntry(lRun.Entry("CLS003"), global::System.Diagnostics.EventLogEntryType.Information, lRun.Port + " and hands out the files of " + lDirectory);
                AssertEntry(lRun.Entry("CLS004"), global::System.Diagnostics.EventLogEntryType.Information, "CLS004");

                var lFiles = Client<ILoaderServer>(lRun.Port, "/CimeraLoaderServer", global::System.ServiceModel.TransferMode.Buffered).ListFiles();
                // The order of files from the service is not fixed, so they are sorted ordinally,
                // which puts a.txt before sub/b.bin.
                lFiles.Sort((a, b) => string.CompareOrdinal(a.RelativePath, b.RelativePath));
                Assert.Equal(new[] { "a.txt", global::System.IO.Path.Combine("sub", "b.bin") }, lFiles.ConvertAll(f => f.RelativePath).ToArray());
                foreach (var lFile in lFiles)
                {
                    var lPath = global::System.IO.Path.Combine(lDirectory, lFile.RelativePath);
                    Assert.Equal(new global::System.IO.FileInfo(lPath).Length, lFile.Size);
                    Assert.Equal(global::System.IO.File.GetLastWriteTimeUtc(lPath), lFile.LastWriteTimeUtc);
                    // Size, time and content must each match the file on disk.
                    Assert.Equal(global::System.IO.File.ReadAllBytes(lPath), Download(lRun.StreamPort, lFile.RelativePath));
                }

                lRun.Stop();
                // Stop only sends the signal, so this waits up to 30 seconds for the process to
                // end.
                Assert.True(lRun.Process.WaitForExit(30000));
                foreach (var lPort in new[] { lRun.Port, lRun.StreamPort })
                {
                    // Start throws a SocketException if the stopped service still holds the port.
                    var lListener = new global::System.Net.Sockets.TcpListener(global::System.Net.IPAddress.Any, lPort);
                    lListener.Start();
                    lListener.Stop();
                }
            }
        }

        [Fact]
        public void MissingFileGivesAFaultAndTheServiceGoesOn()
        {
            using (var lRun = new ServiceRun(LoaderDirectory(), ServiceRun.FreePort()))
            {
                // Waits for start to finish before any call.
                lRun.Entry("CLS004");
                // A missing file must reach the client as a fault.
                Assert.ThrowsAny<global::System.ServiceModel.FaultException>(() => Download(lRun.StreamPort, "missing.txt"));
                // A later download must still work: a.txt is 10 bytes.
                Assert.Equal(10, Download(lRun.StreamPort, "a.txt").Length);
            }
        }

        [Fact]
        public void MissingLoaderDirectoryLogsCLS002AndEnds()
        {
            // A fixed name that is expected not to exist in the temp folder.
            var lDirectory = global::System.IO.Path.Combine(global::System.IO.Path.GetTempPath(), "no-such-folder");
            using (var lRun = new ServiceRun(lDirectory, ServiceRun.FreePort()))
            {
                AssertEntry(lRun.Entry("CLS002"), global::System.Diagnostics.EventLogEntryType.Error, lDirectory);
                // The service must end on its own after logging CLS002.
                Assert.True(lRun.Process.WaitForExit(30000));
            }
        }

        [Fact]
        public void TakenPortLogsCLS001AndEnds()
        {
            // Holding this listener keeps the service's TCPPort taken, so its start fails.
            var lListener = new global::System.Net.Sockets.TcpListener(global::System.Net.IPAddress.Any, ServiceRun.FreePort());
            lListener.Start();
            using (var lRun = new ServiceRun(LoaderDirectory(), ((global::System.Net.IPEndPoint)lListener.LocalEndpoint).Port))
            {
                // CLS001 carries the full exception text, so the stack trace names OnStart.
                AssertEntry(lRun.Entry("CLS001"), global::System.Diagnostics.EventLogEntryType.Error, "at Cimera_Loader_Service.CimeraLoaderServerService.OnStart");
                Assert.True(lRun.Process.WaitForExit(30000));
            }

            // Released only after the run is disposed, so the port stays taken the whole time.
            lListener.Stop();
        }
    }
}
