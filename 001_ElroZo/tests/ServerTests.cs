namespace ElroZo.Tests;

using System.Net;
using System.Net.Sockets;

public class ServerTests : IDisposable
{
    private const int TimeoutMs = 5000;

    private readonly Server server = new();

    private readonly int port;

    private readonly Task loop;

    private readonly List<TcpClient> clients = [];

    public ServerTests()
    {
        TcpListener probe = new(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        server.SetupServer(port);
        loop = server.ServerLoop();
    }

    /// <summary>
    /// Sends the lines on a new connection and reads the number of reply lines asked for. The
    /// server never closes a connection, so the reply is not read to its end.
    /// </summary>
    private (TcpClient Client, List<string?> Reply) Send(int replyLines, params string[] lines)
    {
        TcpClient client = new("127.0.0.1", port);
        clients.Add(client);
        client.GetStream().ReadTimeout = TimeoutMs;

        StreamWriter writer = new(client.GetStream()) { AutoFlush = true };
        foreach (string line in lines)
            writer.WriteLine(line);

        StreamReader reader = new(client.GetStream());
        List<string?> reply = [];
        for (int i = 0; i < replyLines; i++)
            reply.Add(reader.ReadLine());

        return (client, reply);
    }

    public void Dispose()
    {
        foreach (TcpClient client in clients)
            client.Dispose();
    }

    [Fact]
    public async Task AddCommandsPromptAndStopRepliesWithReadableReport()
    {
        Assert.Equal(["Description:", "Originating country:", "Volume:"],
            Send(3, "addhalf", "crates", "NL", "399").Reply);
        Assert.Equal(["Description:", "Originating country:", "Weight:", "Is refrigerated:"],
            Send(4, "AddFull", "cars", "DE", "250", "true").Reply);

        List<string?> report = Send(14, "STOP").Reply;

        Assert.Equal("ElroZo.Container.HalfContainer", report[0]);
        Assert.Equal(["  crates", "  NL", "  803", ""], report[2..6]);
        Assert.Equal("ElroZo.Container.FullContainer", report[6]);
        Assert.Equal(["  cars", "  DE", "  1502", "", "NL 1", "DE 1"], report[8..14]);
        await loop.WaitAsync(TimeSpan.FromMilliseconds(TimeoutMs));
    }

    [Fact]
    public void NonNumericSizeGivesBaseFeeAndUnknownLineIsIgnored()
    {
        Send(3, "addhalf", "crates", "NL", "many");
        Send(4, "addfull", "cars", "DE", "heavy", "no");
        TcpClient ignored = Send(0, "add").Client;

        List<string?> report = Send(14, "stop").Reply;

        Assert.Equal("  800", report[4]);
        Assert.Equal("  1500", report[10]);
        Assert.Equal(["NL 1", "DE 1"], report[12..14]);
        Assert.Equal(0, ignored.Available);
    }
}
