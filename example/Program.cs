using System;
using System.IO;
using RalneVio.Classes;

namespace RalneVio.Example
{
    /// <summary>
    /// Prints the data-call report of a folder of views, then the form recovered from each view.
    /// Usage: Example.exe folder
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine(new EspressoViewParser().ParseAllViewsInFolder(args[0]));

            foreach (var view in Directory.GetFiles(args[0], "*.cshtml", SearchOption.AllDirectories))
            {
                Console.WriteLine();
                Console.WriteLine(view);
                Console.WriteLine(EspressoForm.GetForm(File.ReadAllText(view)));
            }
        }
    }
}
