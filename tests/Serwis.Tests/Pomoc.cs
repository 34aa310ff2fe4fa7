/*
 * Lets the test classes run things outside the test process: Serwis.exe under Mono, any command
 * with its output captured, and the stub services as child processes. Each run gets a fresh folder
 * under the temp path, so tests never share files. A run with settings copies the program into
 * such a folder and writes Serwis.exe.config beside it, because a .NET Framework program reads
 * appSettings from the config named after its executable. Zaslepka starts a stub on a port taken
 * from WolnyPort and waits for its "ready" line, so tests only use the address once the stub can
 * answer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Serwis.Tests
{
    /// <summary>
    /// Runs Serwis.exe under Mono the way a user does, in a throw-away folder of its own.
    /// </summary>
    static class Pomoc
    {
        /// <summary>
        /// Points at the assembly that holds serwis.AppSettingManager, as built next to the tests;
        /// it is run with mono, not loaded.
        /// </summary>
        public static readonly string Program = typeof(serwis.AppSettingManager).Assembly.Location;

        public static string Katalog()
        {
            // A GUID without hyphens makes every folder name unique; the folders are left behind
            // after the run.
            string katalog = Path.Combine(Path.GetTempPath(), "serwis-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(katalog);
            return katalog;
        }

        /// <summary>Copies a file of Dane/ into a new folder and returns its path there.</summary>
        public static string KopiaDanych(string nazwa)
        {
            string plik = Path.Combine(Katalog(), nazwa);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dane", nazwa), plik);
            return plik;
        }

        /// <summary>
        /// Runs the program with the given arguments. With ustawienia, the program runs from a
        /// copy whose config file carries those appSettings.
        /// </summary>
        public static void Serwis(IDictionary<string, string> ustawienia, IDictionary<string, string> srodowisko, params string[] argumenty)
        {
            string program = Program;
            if (ustawienia != null)
            {
                // The copy sits alone in a new folder, so its config can't clash with the settings
                // of another run.
                program = Path.Combine(Katalog(), "Serwis.exe");
                File.Copy(Program, program);
                string wpisy = "";
                foreach (var u in ustawienia)
                    wpisy += "<add key=\"" + u.Key + "\" value=\"" + u.Value + "\" />";
                File.WriteAllText(program + ".config", "<configuration><appSettings>" + wpisy + "</appSettings></configuration>");
            }
            // Each argument is wrapped in double quotes so paths with spaces stay one argument.
            // With no arguments at all, one empty argument is passed.
            var start = new ProcessStartInfo("mono", "\"" + program + "\" \"" + string.Join("\" \"", argumenty) + "\"") { UseShellExecute = false };
            if (srodowisko != null)
                foreach (var s in srodowisko)
                    start.EnvironmentVariables[s.Key] = s.Value;
            using (var proces = System.Diagnostics.Process.Start(start))
            {
                // A run still going after two minutes is killed, and the test fails with the
                // arguments in the message. The exit code is never read; tests judge a run by the
                // files it leaves.
                if (!proces.WaitForExit(120000))
                {
                    proces.Kill();
                    throw new TimeoutException("Serwis.exe " + string.Join(" ", argumenty));
                }
            }
        }

        public static void Serwis(params string[] argumenty)
        {
            Serwis(null, null, argumenty);
        }

        public static int WolnyPort()
        {
            // Port 0 lets the system pick a free loopback port. The listener stops at once so the
            // caller can bind the port, which is only known to be free at that moment.
            var nasluch = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            nasluch.Start();
            int port = ((System.Net.IPEndPoint)nasluch.LocalEndpoint).Port;
            nasluch.Stop();
            return port;
        }

        /// <summary>Runs a command and returns what it printed; a failed command throws.</summary>
        public static string Polecenie(string plik, string argumenty, IDictionary<string, string> srodowisko = null)
        {
            var start = new ProcessStartInfo(plik, argumenty) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            if (srodowisko != null)
                foreach (var s in srodowisko)
                    start.EnvironmentVariables[s.Key] = s.Value;
            using (var proces = System.Diagnostics.Process.Start(start))
            {
                // Both streams are read to their end before waiting; any exit code but zero throws
                // with the output and errors in the message.
                string wynik = proces.StandardOutput.ReadToEnd();
                string bledy = proces.StandardError.ReadToEnd();
                proces.WaitForExit();
                if (proces.ExitCode != 0)
                    throw new InvalidOperationException(plik + " " + argumenty + ": " + wynik + bledy);
                return wynik;
            }
        }
    }

    /// <summary>
    /// One of the stand-ins of stubs/, started on a free port of 127.0.0.1 and stopped with the
    /// tests that use it.
    /// </summary>
    public sealed class Zaslepka : IDisposable
    {
        readonly System.Diagnostics.Process proces;
        public readonly int Port = Pomoc.WolnyPort();
        public string Adres => "http://127.0.0.1:" + Port;

        public Zaslepka(string usluga, string dodatkowe = "")
        {
            string katalog = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until a folder holding stubs/Stubs.csproj is
            // found.
            while (!File.Exists(Path.Combine(katalog, "stubs", "Stubs.csproj")))
                katalog = Path.GetDirectoryName(katalog.TrimEnd('/'));
            // Takes the first Stubs.dll found anywhere under stubs/bin, and dotnet runs it with
            // the service name, the port and any extra arguments.
            string dll = Directory.GetFiles(Path.Combine(katalog, "stubs", "bin"), "Stubs.dll", SearchOption.AllDirectories)[0];
            var start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + usluga + " " + Port + " " + dodatkowe) { UseShellExecute = false, RedirectStandardOutput = true };
            proces = System.Diagnostics.Process.Start(start);
            // Blocking on the first line keeps tests from calling the stub before it listens; any
            // other first line, or an output that ends early, throws.
            if (proces.StandardOutput.ReadLine() != "ready")
                throw new InvalidOperationException("stand-in " + usluga + " did not start");
        }

        public void Dispose()
        {
            proces.Kill();
            proces.Dispose();
        }
    }
}
