// Stand-in for the phone's screen and touch: prints the app's screen as text and reads a person's commands, one a
// line, from stdin (a file of commands can be piped in).
using System;

namespace StandIn
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            Console.Write(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                Console.Write(phone.Do(line));
            }
        }
    }
}
