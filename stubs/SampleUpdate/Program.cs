// Stand-in for a product's installer, the file that the sample update offers:
// it writes <its own path>.started and says so.
static class Program
{
    static void Main()
    {
        string mark = System.Reflection.Assembly.GetEntryAssembly().Location + ".started";
        System.IO.File.WriteAllText(mark, System.DateTime.Now.ToString());
        System.Console.WriteLine("Sample update started: " + mark);
    }
}
