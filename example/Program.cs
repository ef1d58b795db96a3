using System;
using System.Text;

namespace Zensator.DreamRunning.Example
{
    /// <summary>
    /// Starts the game (the optional first argument is the page address, e.g. "https://school/?stage=2"), then
    /// reads one command a line and prints the screen after each. End of input or Quit ends it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var host = new Host(args.Length > 0 ? args[0] : "");
            Console.Write(host.Screen());
            string line;
            while (!host.QuitRequested && null != (line = Console.ReadLine()))
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                if (!host.Execute(line))
                {
                    Console.WriteLine("commands: click <Method> [args] | type <InputField> <text> | key <KeyCode> [seconds] | stick <x> [seconds] | wait <seconds>");
                    continue;
                }
                Console.Write(host.Screen());
            }
        }
    }
}
