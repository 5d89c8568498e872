// Runs the card service stand-in by hand: dotnet run --project stubs/CardService -- PORT
using System;
using System.Threading;

namespace CardService
{
    static class Program
    {
        static void Main(string[] args)
        {
            var server = new CardServiceServer(args.Length > 0 ? int.Parse(args[0]) : 8085);
            server.Start();
            Console.WriteLine("Card service on " + server.BaseUrl + " (Ctrl+C stops it)");
            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.WaitOne();
            server.Stop();
        }
    }
}
