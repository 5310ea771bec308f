// Replacement for Microsoft.Shell.SingleInstance / ISingleInstanceApp (single-instance WPF sample code):
// holds only the members called.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Keeps one instance per user and unique name: a named mutex tells the first instance; it
    /// listens on a 127.0.0.1 port written to a file in the temp folder, and later launches send
    /// it their command line (slot 0 the exe path, then the arguments).
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : class, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static TcpListener listener;
        private static string portFile;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string key = uniqueName + "_" + Environment.UserName;
            string file = Path.Combine(Path.GetTempPath(), key + ".port");
            bool createdNew;
            Mutex mutex = new Mutex(true, key, out createdNew);
            // Mono sees a named mutex only inside its own process: there a port that answers also
            // tells of a first instance.
            if ((!createdNew || File.Exists(file)) && SendCommandLine(file))
            {
                if (createdNew)
                    mutex.ReleaseMutex();
                mutex.Close();
                return false;
            }
            singleInstanceMutex = mutex;
            portFile = file;
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            File.WriteAllText(file, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start(listener);
            return true;
        }

        /// <summary>Sends this launch's command line to the port in the file; false when nothing listens there.</summary>
        private static bool SendCommandLine(string file)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, int.Parse(File.ReadAllText(file)));
                    BinaryWriter writer = new BinaryWriter(client.GetStream());
                    string[] args = Environment.GetCommandLineArgs();
                    writer.Write(args.Length);
                    foreach (string arg in args)
                        writer.Write(arg);
                    writer.Flush();
                }
                return true;
            }
            catch (SocketException)
            {
                return false; // a file left by an instance that ended without Cleanup
            }
        }

        public static void Cleanup()
        {
            if (listener == null)
                return;
            listener.Stop();
            File.Delete(portFile);
            singleInstanceMutex.ReleaseMutex();
            singleInstanceMutex.Close();
            listener = null;
        }

        private static void Listen(object state)
        {
            TcpListener server = (TcpListener)state;
            try
            {
                while (true)
                    using (TcpClient client = server.AcceptTcpClient())
                    {
                        BinaryReader reader = new BinaryReader(client.GetStream());
                        List<string> args = new List<string>();
                        for (int count = reader.ReadInt32(); count > 0; count--)
                            args.Add(reader.ReadString());
                        SignalWpfApplication(args);
                    }
            }
            catch (SocketException)
            {
                // Cleanup stopped the listener.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>Kept apart (and not inlined) so WPF is only loaded when a WPF Application runs.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SignalWpfApplication(IList<string> args)
        {
            System.Windows.Application app = System.Windows.Application.Current;
            TApplication receiver = app as TApplication;
            if (receiver != null)
                app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Func<IList<string>, bool>(receiver.SignalExternalCommandLineArgs), args);
        }
    }
}
