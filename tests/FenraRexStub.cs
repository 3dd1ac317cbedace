using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Valneza.Tests
{
    /// <summary>
    /// Starts the FenraRex stand-in (stubs/FenraRex, built with the solution) on a free port of
    /// this machine for the tests of one collection, and stops it after them.
    /// </summary>
    public class FenraRexStub : IDisposable
    {
        public readonly string Root;
        public readonly string Address;
        public readonly string Url;
        readonly Process process;

        public FenraRexStub()
        {
            // Under Mono, Windows Forms sometimes cannot open the display when GDI+ starts right
            // before it ("Could not open display"); GDI+ is started here, well before the first form.
            new System.Drawing.Bitmap(1, 1).Dispose();
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "Valneza.slnx")))
                Root = Path.GetDirectoryName(Root.TrimEnd(Path.DirectorySeparatorChar));
            int port = FreePort();
            Address = "http://127.0.0.1:" + port;
            Url = Address + "/FenraRex.asmx";
            process = Process.Start(new ProcessStartInfo("dotnet", "stubs/FenraRex/bin/Debug/net10.0/FenraRex.dll --urls " + Address)
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += delegate { };
            process.BeginOutputReadLine();
            for (int i = 0; ; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    if (i == 300 || process.HasExited)
                        throw new InvalidOperationException("the FenraRex stand-in did not start");
                    Thread.Sleep(100);
                }
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // An address whose listener never answers, so a download from it runs until it is cancelled.
        public static string Silent(out TcpListener listener)
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/x.txt";
        }

        public string UpdateFile(string name)
        {
            return Path.Combine(Root, "stubs", "FenraRex", "files", name);
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    [CollectionDefinition("FenraRex")]
    public class FenraRexCollection : ICollectionFixture<FenraRexStub>
    {
    }
}
