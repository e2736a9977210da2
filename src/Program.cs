/*
 * Scans the file at args[1] with the key args[0] and prints its report.
 */
using System;

namespace WindowsFormsApplication1
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            VirusTotal virusTotal = new VirusTotal(args[0]);
            string id = virusTotal.Scan(args[1]);
            // Scan signals that the file was refused with the string "NO" instead of an id.
            if (id == "NO")
            {
                Console.WriteLine("The file was not accepted for scanning.");
            }
            else
            {
                Console.WriteLine(virusTotal.GetResults(id));
            }
        }
    }
}
