using System;

namespace Host {
    /// <summary>The game's start: `dotnet run --project host -- [data file]`, then commands on stdin.</summary>
    public static class Program {
        public static void Main(string[] args) {
            Game game = new Game(args.Length > 0 ? args[0] : "bhop-data.json", Console.WriteLine);
            string line;
            while (!game.ended && (line = Console.ReadLine()) != null)
                game.Command(line);
            game.End();
        }
    }
}
