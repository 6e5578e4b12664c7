/*
 * Runs the cars API stub on a free loopback port, points the program at it through SENDJSON_URL,
 * and then checks the program end to end. Most tests start the built program as a separate dotnet
 * process, passing a path argument and piped standard input, and check its exit code and the
 * bodies the stub recorded. One test calls jsonRequest directly. The static server is shared, so
 * bodies pile up across tests, and the assertions use Contains rather than exact counts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace sendJson.Tests
{
    public class ProgramTests
    {
        static readonly CarsApi.Server api;

        static ProgramTests() {
            // Port 0 lets the OS pick a free port; the listener is stopped right away so
            // HttpListener can bind that port.
            var socket = new TcpListener(System.Net.IPAddress.Loopback, 0);
            socket.Start();
            var port = ((System.Net.IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            var prefix = $"http://127.0.0.1:{port}/";
            api = new CarsApi.Server(prefix);
            // Set in the static constructor so every process that Run starts inherits it.
            Environment.SetEnvironmentVariable("SENDJSON_URL", prefix + "api/cars");
        }

        static int Run(string path, string stdin) {
            var start = new ProcessStartInfo("dotnet", new[] { typeof(Program).Assembly.Location, path }) { RedirectStandardInput = true };
            using var process = Process.Start(start);
            process.StandardInput.Write(stdin);
            // Closing standard input lets the child see end of input instead of waiting for more.
            process.StandardInput.Close();
            process.WaitForExit();
            return process.ExitCode;
        }

        [Fact]
        public void SendsFileWithLineBreaksDropped() {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "{\n\"make\": \"Volvo\",\n\"year\": 1999\n}\n");
            Assert.Equal(0, Run(path, ""));
            // The expected body is the file text with each newline removed and nothing put in its
            // place.
            Assert.Contains("{\"make\": \"Volvo\",\"year\": 1999}", api.Cars);
        }

        [Fact]
        public void SendsStandardInputWhenPathIsNoFile() {
            Run("no-such-file.json", "{\"make\": \"Saab\"}");
            Assert.Contains("{\"make\": \"Saab\"}", api.Cars);
            Assert.Equal(1, Run("no-such-file.json", ""));
        }

        [Fact]
        public void JsonRequestTellsWhetherTheApiTookIt() {
            Assert.True(Program.jsonRequest(new string[0], "{\"make\": \"Fiat\"}"));
            // The stub answers 400 to an empty body because it is not valid JSON, so this expects
            // false.
            Assert.False(Program.jsonRequest(new string[0], ""));
        }
    }
}
