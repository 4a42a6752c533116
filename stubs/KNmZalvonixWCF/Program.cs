// Stand-in application server: hosts ServidorKNmZalvonix at net.tcp://localhost:PORT/ until it is stopped.
using System;
using System.Threading;

namespace KNmZalvonixWCF
{
    class Program
    {
        static void Main(string[] args)
        {
            ServidorKNmZalvonix.Abrir(args[0]);
            Console.WriteLine("KNmZalvonixWCF escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
