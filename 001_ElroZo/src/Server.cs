/*
 * Runs a line-based TCP service on the loopback interface that adds containers to one Company and
 * reports on them. SetupServer must run before ServerLoop, because the loop assumes the listener
 * exists. Each accepted connection carries exactly one command. For addhalf or addfull the server
 * prompts for fields, reads one answer line per prompt and stores the built container, while stop
 * sends the readable report and clears the running flag. Connections are served one at a time.
 */
namespace ElroZo;

using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public class Server
{
    private Company company = new();

    /// <summary>
    /// Set by SetupServer and cleared by StopServer. The loop checks it only after a connection
    /// finishes, so stop takes effect after its own reply.
    /// </summary>
    private bool isRunning = false;

    private TcpListener? listener;

    /// <summary>
    /// Binding to IPAddress.Loopback means only clients on the same machine can connect.
    /// </summary>
    public void SetupServer(int port = 23)
    {
        listener = new(IPAddress.Loopback, port);
        listener.Start();

        isRunning = true;
    }

    public async Task ServerLoop()
    {
        while (isRunning)
        {
            using TcpClient client = await listener!.AcceptTcpClientAsync();

            if (!client.Connected)
                continue;

            using StreamReader reader = new(client.GetStream());
            using StreamWriter writer = new(client.GetStream());

            string? line = await reader.ReadLineAsync();

            // The client closed without sending a line. The using declarations still dispose the
            // connection when the iteration ends.
            if (line == null)
                continue;


            // ToLower makes commands case-insensitive, so "AddHalf" works. Any other text changes
            // nothing and the connection simply closes.
            switch (line.ToLower())
            {
                case "addhalf":
                    Container.HalfContainer halfContainer = await GetHalfContainer(reader, writer);

                    company.Add(halfContainer);
                    break;
                case "addfull":
                    Container.FullContainer fullContainer = await GetFullContainer(reader, writer);

                    company.Add(fullContainer);
                    break;
                case "add":
                    break;
                case "clear":
                    break;
                case "stop":
                    // WriteLine only buffers the report. It reaches the client at the Flush below,
                    // before the connection closes.
                    writer.WriteLine(company.GenerateReadableReport());
                    StopServer();
                    break;
                default:
                    break;
            }

            // Prompts are flushed as they are asked, so only the report is sent here. The using
            // declarations then close the connection.
            writer.Flush();
        }
    }

    private async Task<Container.HalfContainer> GetHalfContainer(StreamReader reader, StreamWriter writer)
    {
        await Prompt(writer, "Description:");
        string? description = await reader.ReadLineAsync();

        await Prompt(writer, "Originating country:");
        string? country = await reader.ReadLineAsync();

        await Prompt(writer, "Volume:");
        string? volume = await reader.ReadLineAsync();

        // A missing or non-numeric volume becomes 0, which gives the base fee of 800.
        if (!Int32.TryParse(volume ?? "0", out int parsedVolume))
            parsedVolume = 0;

        return new Container.HalfContainer()
        {
            Description = description ?? "",
            CountryOfOrigin = country ?? "",
            Volume = parsedVolume
        };
    }
    private async Task<Container.FullContainer> GetFullContainer(StreamReader reader, StreamWriter writer)
    {
        await Prompt(writer, "Description:");
        // A null read means the client closed early. In that case a default replaces each
        // remaining answer.
        string? description = await reader.ReadLineAsync() ?? "";

        await Prompt(writer, "Originating country:");
        string? country = await reader.ReadLineAsync() ?? "";

        await Prompt(writer, "Weight:");
        string? weight = await reader.ReadLineAsync() ?? "0";

        await Prompt(writer, "Is refrigerated:");
        string? refrigerated = await reader.ReadLineAsync() ?? "false";

        // A weight such as "2.5" fails to parse and becomes 0, which leaves the fee at 1500.
        if (!Int32.TryParse(weight, out int parsedWeight))
            parsedWeight = 0;

        // IsRefrigerated is true only for "true" in any letter case, so "yes" or "1" give false.
        return new Container.FullContainer()
        {
            Description = description,
            CountryOfOrigin = country,
            Weight = parsedWeight,
            IsRefrigerated = refrigerated.ToLower() == "true"
        };
    }

    /// <summary>
    /// Sends the prompt at once, so the client sees it before its answer is read. A client that has
    /// already closed misses the prompt, and the answers it sent are still read.
    /// </summary>
    private static async Task Prompt(StreamWriter writer, string prompt)
    {
        try
        {
            await writer.WriteLineAsync(prompt);
            await writer.FlushAsync();
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// This only clears the flag. The loop returns after the current connection finishes and
    /// accepts no new one.
    /// </summary>
    public void StopServer()
    {
        isRunning = false;
        Console.WriteLine("stopping");
    }
}
