// The stand-in server's console start: `Server.exe [port] [folder]` writes the generated download
// files into the folder (default: files/ beside the exe), then serves until it is stopped.
using System;
using System.IO;

namespace StandIn
{
    public static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files");
            Directory.CreateDirectory(folder);
            Generate(folder);
            Server server = Server.Start(port, folder);
            Console.WriteLine("server: listening on http://127.0.0.1:" + port + "/, files in " + folder);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        // The files the program downloads: the network weights, generated, as the trained ones
        // can't be had, and the licence list.
        public static void Generate(string folder)
        {
            FemNetWeights.Write(folder);
            ClassifierWeights.Write(folder);
            // The licence list that LicenseManager2 downloads (cux): it names no device, so its
            // check always refuses, as the licence server does.
            Workbook.Write(Path.Combine(folder, "cux"), ("Sheet1", new object[0, 0]));
        }
    }
}
