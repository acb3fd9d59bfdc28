/*
 * Integration tests that start a Server on a free loopback port and talk to it over TCP, one line
 * at a time. Each Send opens a fresh connection, and the server closes it after one command. The
 * add commands prompt for each field, and a stop command sends back the readable report and ends
 * the server loop. These tests send commands in mixed case, such as "addhalf", "AddFull", "STOP"
 * and "stop".
 */
namespace ElroZo.Tests;

using System.Net;
using System.Net.Sockets;

public class ServerTests
{
    private const int TimeoutMs = 5000;

    private readonly Server server = new();

    private readonly int port;

    private readonly Task loop;

    public ServerTests()
    {
        // Port 0 lets the operating system choose a free port, and the probe is stopped so the
        // server can bind that port.
        TcpListener probe = new(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        server.SetupServer(port);
        // The loop task is kept so a test can await its end after a stop command.
        loop = server.ServerLoop();
    }

    /// <summary>
    /// Sends the command on a new connection, then each answer once its prompt has come, and reads
    /// the reply until the server closes the connection.
    /// </summary>
    private List<string> Send(string command, params string[] answers)
    {
        using TcpClient client = new("127.0.0.1", port);
        client.GetStream().ReadTimeout = TimeoutMs;
        StreamWriter writer = new(client.GetStream()) { AutoFlush = true };
        StreamReader reader = new(client.GetStream());

        List<string> reply = [];
        writer.WriteLine(command);
        foreach (string answer in answers)
        {
            // The prompt line is read before its answer is sent, so each answer follows its
            // prompt, and the prompts become the reply.
            reply.Add(reader.ReadLine()!);
            writer.WriteLine(answer);
        }

        // ReadLine returns null once the server closes the connection; if the server goes silent
        // instead, the 5000 ms read timeout throws.
        while (reader.ReadLine() is string line)
            reply.Add(line);

        return reply;
    }

    [Fact]
    public async Task AddCommandsPromptAndStopRepliesWithReadableReport()
    {
        Assert.Equal(["Description:", "Originating country:", "Volume:"],
            Send("addhalf", "crates", "NL", "399"));
        Assert.Equal(["Description:", "Originating country:", "Weight:", "Is refrigerated:"],
            Send("AddFull", "cars", "DE", "250", "true"));

        List<string> report = Send("STOP");

        Assert.Equal("ElroZo.Container.HalfContainer", report[0]);
        // Each unit takes six lines: its type name, one unchecked line, then description, country
        // and fee indented by two spaces, and a blank line. The per-country counts come after all
        // units.
        Assert.Equal(["  crates", "  NL", "  803", ""], report[2..6]);
        Assert.Equal("ElroZo.Container.FullContainer", report[6]);
        Assert.Equal(["  cars", "  DE", "  1502", "", "NL 1", "DE 1"], report[8..14]);
        // WaitAsync throws a TimeoutException if the loop has not finished within the timeout
        // after the stop command.
        await loop.WaitAsync(TimeSpan.FromMilliseconds(TimeoutMs));
    }

    [Fact]
    public void NonNumericSizeGivesBaseFeeAndUnknownLineIsIgnored()
    {
        // "many" is not a number, so this half unit appears in the report with the fee 800.
        Send("addhalf", "crates", "NL", "many");
        // This client sends its answers and closes without reading a prompt.
        using (TcpClient closed = new("127.0.0.1", port))
            closed.GetStream().Write("addfull\ncars\nDE\nheavy\nno\n"u8);
        // An unknown command gets no prompt, and the connection closes with nothing sent.
        Assert.Empty(Send("add"));

        List<string> report = Send("stop");

        // Index 4 is the half unit's fee line, and index 10 is the full unit's fee with the
        // non-numeric weight "heavy".
        Assert.Equal("  800", report[4]);
        Assert.Equal("  1500", report[10]);
        Assert.Equal(["NL 1", "DE 1"], report[12..14]);
    }
}
