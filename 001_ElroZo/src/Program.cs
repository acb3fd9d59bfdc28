/*
 * Entry point: creates the listener first, then serves connections until stopped.
 */
using ElroZo;
using ElroZo.Container;

namespace ElroZo;

public class Program
{
    public static async Task Main(string[] args)
    {
        Server server = new();
        server.SetupServer();
        await server.ServerLoop();
    }
}
