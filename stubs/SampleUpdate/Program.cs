// Stand-in for a product's installer, the file that the sample update info offers:
// it records that it ran in a file beside itself, and says so.
using System;
using System.IO;
using System.Reflection;

static class Program
{
    static void Main()
    {
        string mark = Assembly.GetEntryAssembly().Location + ".started";
        File.WriteAllText(mark, DateTime.Now.ToString());
        Console.WriteLine("Sample update started: " + mark);
    }
}
