// Stand-in for DetectDriver.exe, a program of the installed product that the uninstall action starts.
// It reports that it ran, on the console and in DetectDriver.ran in the folder it was started from.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        File.WriteAllText("DetectDriver.ran", DateTime.Now.ToString("o") + Environment.NewLine);
        Console.WriteLine("DetectDriver stand-in ran: " + Path.GetFullPath("DetectDriver.ran"));
    }
}
