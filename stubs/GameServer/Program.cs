// Stand-in for the game's server (platform and logic server), for running the game on this machine. Not the real server.
namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server();
            int port = server.Start(server.SettingsPort);
            Console.WriteLine($"GameServer listening on http://localhost:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
