using System;
using System.Text;

/// <summary>
/// The start: builds the scene (in edit mode with --edit), then takes one tap a line from standard
/// input and prints the screen after each, as the engine would log an error and carry on.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        ChangJing changJing = new ChangJing(Array.IndexOf(args, "--edit") >= 0);
        for (string line = ""; line != null; line = Console.ReadLine())
        {
            try
            {
                changJing.DianJi(line);
                changJing.PaoZhen(ChangJing.tapSeconds);
            }
            catch (Exception exception)
            {
                Console.WriteLine("error: " + exception.Message);
            }
            Console.Write(changJing.PingMu() + "> ");
        }
    }
}
