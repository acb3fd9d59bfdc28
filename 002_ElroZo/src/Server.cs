/*
 * Serves a line-based text protocol over TCP that registers one container per connection with the
 * shared Company. ServerLoop accepts clients one after another and hands each to HandleClient,
 * which greets the client, expects START and asks for a type. For full or half containers it
 * delegates the extra questions to the Process methods, then adds the result and sends the report.
 * Errors go back as ERR; followed by the message. SetupServer must run before ServerLoop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ElroZo.Container;
using ElroZo.Exception;

namespace ElroZo {
    public class Server {
        private readonly Company company;
        private TcpListener listener;
        /// <summary>
        /// Kept only so StopServer can close a connection that is still in progress.
        /// </summary>
        private TcpClient currentClient;
        private bool serverRunning;

        public Server(Company company) {
            this.company = company;
        }

        public void SetupServer(int port = 23) {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            serverRunning = true;
        }

        public async Task ServerLoop() {
            // Clients are served one at a time: the next accept starts only after the current
            // conversation finishes and its streams are disposed.
            while (serverRunning) {
                try {
                    using var client = await listener.AcceptTcpClientAsync();
                    currentClient = client;
                    using var stream = client.GetStream();
                    using var reader = new StreamReader(stream);
                    // AutoFlush pushes each prompt out immediately, so the client sees it before
                    // the server waits on ReadLineAsync.
                    using var writer = new StreamWriter(stream) { AutoFlush = true };
                    
                    await HandleClient(reader, writer);
                } catch (System.Exception ex) {
                    Console.WriteLine($"Error: {ex.Message}");
                }
            }
        }

        private async Task HandleClient(StreamReader reader, StreamWriter writer) {
            try {
                await writer.WriteLineAsync("WELCOME");
                
                var command = await reader.ReadLineAsync();
                // STOP ends only this connection, and the server keeps accepting new ones.
                if (command == "STOP") {
                    await writer.WriteLineAsync("ACK");
                    return;
                }
                
                if (command != "START") {
                    await writer.WriteLineAsync("ERR;Invalid command");
                    return;
                }

                await writer.WriteLineAsync("TYPE");
                var type = await reader.ReadLineAsync();

                BaseContainer container = null;
                
                // Matching ignores case, and a closed connection yields null, which falls to the
                // default branch.
                switch (type?.ToUpper()) {
                    case "FULL":
                        container = await ProcessFullContainer(reader, writer);
                        break;
                    case "HALF":
                        container = await ProcessHalfContainer(reader, writer);
                        break;
                    case "QUART":
                        container = new QuarterContainer("Unknown", "Unknown");
                        break;
                    default:
                        await writer.WriteLineAsync("ERR;Invalid Type");
                        return;
                }

                if (container != null) {
                    company.Add(container);
                    await writer.WriteLineAsync("ACK");
                    // The full report for all stored containers follows the ACK, one table line
                    // per row.
                    await writer.WriteLineAsync(company.GenerateReport());
                }

            } catch (ShippingException ex) {
                await writer.WriteLineAsync($"ERR;{ex.Message}");
            } catch (System.Exception ex) {
                await writer.WriteLineAsync($"ERR;{ex.Message}");
            }
        }

        private async Task<FullContainer> ProcessFullContainer(StreamReader reader, StreamWriter writer) {
            await writer.WriteLineAsync("FRIDGE");
            var fridgeResponse = await reader.ReadLineAsync();
            // Only YES in any case counts as refrigerated; any other reply, or none, means not
            // refrigerated.
            var isRefrigerated = fridgeResponse?.ToUpper() == "YES";

            await writer.WriteLineAsync("WEIGHT");
            var weightStr = await reader.ReadLineAsync();
            if (!int.TryParse(weightStr, out int weight))
                throw new InvalidInputException("Invalid weight");

            // The initializer runs the Weight setter, so out-of-range values throw here, after the
            // constructor has already taken an Id.
            return new FullContainer("Unknown", "Unknown") {
                IsRefrigerated = isRefrigerated,
                Weight = weight
            };
        }

        private async Task<HalfContainer> ProcessHalfContainer(StreamReader reader, StreamWriter writer) {
            await writer.WriteLineAsync("VOLUME");
            var volumeStr = await reader.ReadLineAsync();
            if (!int.TryParse(volumeStr, out int volume))
                throw new InvalidInputException("Invalid volume");

            return new HalfContainer("Unknown", "Unknown") {
                Volume = volume
            };
        }

        public void StopServer() {
            serverRunning = false;
            listener?.Stop();
            // Closing the current client ends a read that waits on it, so the loop can exit.
            currentClient?.Close();
        }
    }
}
