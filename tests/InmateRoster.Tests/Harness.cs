/*
 * Sets up what every test shares: a fresh temporary data folder with a newly initialised store, a
 * roster service run as a child dotnet process on a free loopback port, and a session that drives
 * the phone app as a child process. Both processes are launched through Service.Start, which
 * redirects their streams and hands each printed line to a callback on a background thread. The
 * service's lines are kept in a log so tests can count requests. The phone's lines are queued, and
 * Read drains the queue up to each ">" prompt. Tests run one at a time, so the process-wide
 * environment variables and DBAccess.Instance never serve two tests at once.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using InmateRoster.Abstraction;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InmateRoster.Tests
{
    /// <summary>
    /// Each test gets a fresh phone data folder and store.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// The platform is initialised once per test process, by the first AppTest constructed; the
        /// Lazy makes every later constructor skip it.
        /// </summary>
        static readonly Lazy<bool> Platform = new Lazy<bool>(() => { Phone.PlatformServices.Init(); return true; });

        /// <summary>
        /// Each test instance gets its own new folder, so stores and settings never carry over
        /// between tests.
        /// </summary>
        protected readonly string DataDir = Directory.CreateTempSubdirectory("phone").FullName;

        protected AppTest()
        {
            // Reading Value forces the one-time platform init before the store is opened below.
            _ = Platform.Value;
            // PHONE_DATA_DIR is set for the test process itself; PhoneSession passes the same
            // folder to each phone process.
            Environment.SetEnvironmentVariable("PHONE_DATA_DIR", DataDir);
            // The store file sits inside DataDir, and JobTests deletes this exact path to start a
            // phone without its store.
            DBAccess.Instance.Init(Path.Combine(DataDir, "InmateRosterDB"));
        }

        /// <summary>
        /// Climbs five folders up from the build output folder to reach the sample pictures, so it
        /// depends on how deep the output folder sits.
        /// </summary>
        public static string Sample(string name) =>
            Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "RosterService", "sample", name);

        public virtual void Dispose()
        {
            // Clears PHONE_OFFLINE so it can't leak into the next test; PHONE_DATA_DIR is simply
            // overwritten by the next constructor.
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", null);
        }
    }

    /// <summary>
    /// The web service stand-in on a free loopback port, with this folder's roster.json and the
    /// sample pictures.
    /// </summary>
    public sealed class Service : IDisposable
    {
        readonly Process _Process;
        readonly StringBuilder _Log = new StringBuilder();
        public readonly string DataFile;
        public readonly string Url;

        public Service()
        {
            // Each instance serves its own copy of roster.json, so Edit changes only this test's
            // data.
            var dir = Directory.CreateTempSubdirectory("roster").FullName;
            DataFile = Path.Combine(dir, "data.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "roster.json"), DataFile);
            foreach (var picture in new[] { "portrait.png", "landscape.png", "logo.png" })
            {
                File.Copy(AppTest.Sample(picture), Path.Combine(dir, picture));
            }
            // Port 0 lets the system pick a free port; the listener is stopped so the service can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            // Output lines arrive on the reader thread, so they are appended under the same lock
            // that Requests reads under.
            _Process = Start(Path.Combine(AppContext.BaseDirectory, "RosterService.dll") + $" \"{DataFile}\" --urls {Url}", null, line => { lock (_Log) _Log.AppendLine(line); });
            // Polls every 100 ms until the service accepts a connection; after 30 s the filter no
            // longer matches and the SocketException ends the constructor.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (DateTime.UtcNow < until) { Thread.Sleep(100); }
            }
        }

        /// <summary>
        /// How many requests reached this call.
        /// </summary>
        public int Requests(string call)
        {
            // Because "." stops at a line break, each match sits within one log line that mentions
            // "Request starting" and a path containing "/" + call.
            lock (_Log) return Regex.Matches(_Log.ToString(), "Request starting .*/" + call).Count;
        }

        /// <summary>
        /// Tests rely on the service reading the changed file on its next request.
        /// </summary>
        public void Edit(Func<string, string> change) => File.WriteAllText(DataFile, change(File.ReadAllText(DataFile)));

        /// <summary>
        /// Kill(true) also ends any child processes of the service.
        /// </summary>
        public void Dispose() => _Process.Kill(true);

        internal static Process Start(string arguments, Action<ProcessStartInfo> setup, Action<string> output)
        {
            // Standard input is redirected so PhoneSession can type commands, and redirection
            // needs UseShellExecute to be false.
            var info = new ProcessStartInfo("dotnet", arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            setup?.Invoke(info);
            var process = Process.Start(info);
            // The reader thread stops when the process closes its output, because ReadLine then
            // returns null; as a background thread, it can't keep the test run alive.
            new Thread(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) output(line); }) { IsBackground = true }.Start();
            return process;
        }
    }

    /// <summary>
    /// The app on the phone stand-in: typed commands in, printed screens out.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        readonly Process _Process;
        /// <summary>
        /// Filled by the reader thread and emptied by Read, so lines printed between commands wait
        /// here until the next Read.
        /// </summary>
        readonly BlockingCollection<string> _Lines = new BlockingCollection<string>();

        public string Screen { get; private set; }

        public PhoneSession(Service service, string dataDir, string location = null, bool offline = false)
        {
            // Inherited PHONE_LOCATION and PHONE_OFFLINE are removed first, so the phone gets them
            // only when this session asks for them.
            _Process = Service.Start(Path.Combine(AppContext.BaseDirectory, "Phone.dll"), info =>
            {
                info.Environment["INMATEROSTER_SERVICE_URL"] = service.Url;
                info.Environment["PHONE_DATA_DIR"] = dataDir;
                info.Environment.Remove("PHONE_LOCATION");
                info.Environment.Remove("PHONE_OFFLINE");
                if (location != null) info.Environment["PHONE_LOCATION"] = location;
                if (offline) info.Environment["PHONE_OFFLINE"] = "1";
            }, _Lines.Add);
            // Takes the start-up screen, so Screen is set before the first Send.
            Read();
        }

        /// <summary>
        /// Types one command and returns what the phone printed up to its next prompt.
        /// </summary>
        public string Send(string command)
        {
            _Process.StandardInput.WriteLine(command);
            return Read();
        }

        string Read()
        {
            var text = new StringBuilder();
            // Waits up to 60 s for each line; if no line comes in time, it throws with whatever
            // partial text was collected.
            while (_Lines.TryTake(out var line, TimeSpan.FromSeconds(60)))
            {
                // A line holding only ">" is the prompt: it ends the screen and is left out of the
                // text.
                if (line == ">") return Screen = text.ToString();
                text.AppendLine(line);
            }
            throw new TimeoutException("The phone printed no screen: " + text);
        }

        /// <summary>
        /// The number shown before the first tappable line that holds this text.
        /// </summary>
        public string Tap(string text) =>
            Send("tap " + Regex.Match(Screen, @"^\[(\d+)\][^\n]*" + Regex.Escape(text), RegexOptions.Multiline).Groups[1].Value);

        public void Dispose()
        {
            // Asks the app to quit, and kills it only if it hasn't exited within 10 s.
            _Process.StandardInput.WriteLine("quit");
            if (!_Process.WaitForExit(10000)) _Process.Kill(true);
        }
    }
}
