// Stand-in for Microsoft SQL Server that executes nothing: a TDS endpoint on 127.0.0.1.
// Usage: SqlServerStandIn <port> [answers file]
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Serwer serwer = new Serwer(int.Parse(args[0]));
            if (args.Length > 1)
                serwer.WczytajOdpowiedzi(args[1]);
            serwer.Start();
            Console.WriteLine("SQL Server stand-in (executes nothing) listening on port " + serwer.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
