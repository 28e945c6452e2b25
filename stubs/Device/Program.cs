// Stand-in for the phone: `dotnet run --project stubs/Device [--server URL] [--home DIR]`, then one command a line on standard input.
using System;
using System.IO;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null, home = Path.Combine(Path.GetTempPath(), "gem2go-phone");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server")
                    server = args[i + 1];
                else if (args[i] == "--home")
                    home = args[i + 1];
            }
            if (server == null)
                server = Server.StubServer.Start(Path.Combine(AppContext.BaseDirectory, "data"));
            var phone = new Phone(server, home) { Print = Console.WriteLine };
            phone.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var answer = phone.Execute(line);
                if (answer.Length > 0)
                    Console.WriteLine(answer);
            }
            return 0;
        }
    }
}
