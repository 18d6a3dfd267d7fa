/*
 * Runs the server executable under mono on a loopback port picked once, waits until it reports
 * listening, and can kill and restart it on that same port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KSoMalegBD.Tests
{
    // Runs the stand-in Kactus application server (stubs/KSoMalegServer) under mono on a free loopback port.
    public class ServerFixture : IDisposable
    {
        public readonly string Port;
        Process server;

        public ServerFixture()
        {
            Port = FreePort();
            Start();
        }

        public static string FreePort()
        {
            // Port 0 lets the OS pick a free port; the listener stops at once so the server can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            return port;
        }

        public void Start()
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test output folder to the one holding KSoMalegBD.slnx.
            while (!File.Exists(Path.Combine(root, "KSoMalegBD.slnx")))
                root = Path.GetDirectoryName(root);
            var exe = Path.Combine(root, "stubs", "KSoMalegServer", "bin", "Debug", "net48", "KSoMalegServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", exe + " " + Port) { RedirectStandardOutput = true });
            // Blocks on the first output line, so no test connects before the host is open.
            Assert.StartsWith("KSoMalegServer listening", server.StandardOutput.ReadLine());
            // Drains the per-call log lines so a full pipe never blocks the server's writes.
            server.StandardOutput.ReadToEndAsync();
        }

        public void Stop()
        {
            server.Kill();
            // Waiting for exit frees the port before a later Start binds it.
            server.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
