// Stand-in for the game's server: the console start (option --operate-time MS).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int operateTime = 30000;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--operate-time")
                {
                    operateTime = int.Parse(args[i + 1]);
                }
            }
            new Server(operateTime).Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:8000");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
