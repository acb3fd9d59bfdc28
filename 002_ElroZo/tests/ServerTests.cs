/*
 * Integration tests for a session protocol. The server greets each client with WELCOME, and START
 * then leads to a TYPE prompt. A full container also gets FRIDGE and WEIGHT prompts, a half
 * container one unlabelled volume line, and a quarter container none. After ACK, the server sends
 * a table of every container stored so far, grouped by size, with a total per size and a grand
 * total. xUnit builds a new instance for each test, so each test has its own Company, port and
 * server loop, and Dispose stops that server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ElroZo.Tests {
    public class ServerTests : IDisposable {
        private const int TimeoutMs = 5000;

        private readonly Server server = new Server(new Company());
        private readonly int port;
        private readonly Task loop;

        public ServerTests() {
            // Port 0 makes the operating system pick a free port, and the probe is released so the
            // server can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            server.SetupServer(port);
            loop = server.ServerLoop();
        }

        /// <summary>
        /// Sends the lines on a new connection and reads the reply until the server closes it.
        /// Ids are replaced by # as they count across the whole test run.
        /// </summary>
        private string[] Send(params string[] lines) {
            using var client = new TcpClient("127.0.0.1", port);
            using var stream = client.GetStream();
            stream.ReadTimeout = TimeoutMs;
            using var writer = new StreamWriter(stream) { AutoFlush = true };
            using var reader = new StreamReader(stream);

            foreach (var line in lines)
                writer.WriteLine(line);

            // A test might run after other containers got ids, so each number after "Size " is
            // masked as #.
            var reply = Regex.Replace(reader.ReadToEnd(), @"Size \d+ ", "Size # ");
            // Splitting relies on the server ending lines with Environment.NewLine; the final
            // newline leaves an empty last element.
            return reply.Split(Environment.NewLine);
        }

        public void Dispose() {
            // StopServer must tolerate being called a second time, because some tests have already
            // stopped the server before Dispose runs.
            server.StopServer();
        }

        [Fact]
        public void FullContainerIsAcknowledgedWithReport() {
            // A refrigerated full container of 1000 kg shows "Y" under Refrid, an empty Volume
            // cell and a fee of €982.80.
            Assert.Equal(new[] {
                "WELCOME", "TYPE", "FRIDGE", "WEIGHT", "ACK",
                "| Id    | Weight | Volume | Refrid | Fee |",
                "| Full Size # | 1000kg | | Y | €982.80 |",
                "| Total | | | €982.80 |",
                "| Grand Total | | | €982.80 |",
                "", ""
            }, Send("START", "FULL", "YES", "1000"));
        }

        [Fact]
        public void EachSizeHasItsOwnSectionAndGrandTotalSumsAll() {
            // The first session stores a half container of 40m3. The second session sends its type
            // in lower case, which is accepted, while a lower-case "start" is rejected.
            Send("START", "HALF", "40");
            var reply = Send("START", "quart");

            // Sections are listed as Half before Quarter, and the grand total adds both sections:
            // 774.80 + 1692.72 = 2467.52.
            Assert.Equal(new[] {
                "WELCOME", "TYPE", "ACK",
                "| Id    | Weight | Volume | Refrid | Fee |",
                "| Half Size # | | 40m3 | N/A | €774.80 |",
                "| Total | | | €774.80 |",
                "| Quarter Size # | | | N/A | €1692.72 |",
                "| Total | | | €1692.72 |",
                "| Grand Total | | | €2467.52 |",
                "", ""
            }, reply);
        }

        [Fact]
        public void StopAndInvalidCommandsEndTheSession() {
            // STOP sent right after WELCOME gets ACK, and an invalid command or type gets an ERR
            // line; each of these closes the session.
            Assert.Equal(new[] { "WELCOME", "ACK", "" }, Send("STOP"));
            Assert.Equal(new[] { "WELCOME", "ERR;Invalid command", "" }, Send("start"));
            Assert.Equal(new[] { "WELCOME", "TYPE", "ERR;Invalid Type", "" }, Send("START", "BOX"));
        }

        [Fact]
        public void RejectedInputLeavesCompanyUnchanged() {
            // The error is at index 4 after WELCOME, TYPE, FRIDGE and WEIGHT; for a half container
            // it is at index 3, after WELCOME, TYPE and the volume line.
            Assert.Equal("ERR;Invalid weight", Send("START", "FULL", "NO", "abc")[4]);
            Assert.Equal("ERR;Weight cannot exceed 20000kg", Send("START", "FULL", "NO", "20001")[4]);
            Assert.Equal("ERR;Volume cannot be negative", Send("START", "HALF", "-1")[3]);

            var reply = Send("START", "QUART");

            Assert.Equal(new[] {
                "| Id    | Weight | Volume | Refrid | Fee |",
                "| Quarter Size # | | | N/A | €1692.72 |",
                "| Total | | | €1692.72 |",
                "| Grand Total | | | €1692.72 |"
            }, reply[3..7]);
        }

        [Fact]
        public async Task StopServerEndsLoopWaitingOnAccept() {
            // With no client connected, StopServer must end a loop that is waiting on accept.
            server.StopServer();

            await loop.WaitAsync(TimeSpan.FromMilliseconds(TimeoutMs));
        }

        [Fact]
        public async Task StopServerEndsLoopWhileAClientIsIdle() {
            using var client = new TcpClient("127.0.0.1", port);
            using var reader = new StreamReader(client.GetStream());
            // Reading WELCOME shows the server has accepted this client, so the loop has to end
            // even though the client sends nothing.
            Assert.Equal("WELCOME", reader.ReadLine());

            server.StopServer();

            await loop.WaitAsync(TimeSpan.FromMilliseconds(TimeoutMs));
        }
    }
}
