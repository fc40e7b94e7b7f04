// The phone as a console program: the app starts (command-line arguments key=value are the launch
// intent's extras), then each line of standard input is a command and the screen is printed after it.
namespace StandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            using var phone = new Phone(echo: System.Console.Out);
            phone.Start(args);
            string line;
            while (!phone.IsOff && (line = System.Console.ReadLine()) != null)
                phone.Run(line);
        }
    }
}
