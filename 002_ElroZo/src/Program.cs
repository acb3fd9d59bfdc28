/*
 * Starts the TCP server on port 23 and runs its accept loop in the background until a key is
 * pressed. It then stops the server and waits for the loop to end.
 */
using System;
using System.Threading.Tasks;

namespace ElroZo {
    public class Program {
        public static async Task Main(string[] args) {
            var company = new Company();
            var server = new Server(company);
            
            server.SetupServer(23);
            
            Console.WriteLine("Server started. Press any key to stop...");
            var serverTask = server.ServerLoop();
            
            Console.ReadKey();
            server.StopServer();
            
            await serverTask;
        }
    }
}
