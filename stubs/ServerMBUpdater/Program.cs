// Stand-in for the vendor's ServerMBUpdater.exe, which can't be had here. A capsule is a text file of
// Key=Value lines: ModelName, Version, ReleaseDate and SystemFlag (a number).
//   ServerMBUpdater.exe -check <capsule>   prints the capsule's fields as Key=Value lines
//   ServerMBUpdater.exe -flash <capsule>   checks the capsule the same way; nothing is written (no flash chip here)
// Exit codes: 0 good capsule, 1 capsule not found, 2 malformed capsule, 3 wrong command line.
using System;
using System.Collections.Generic;
using System.IO;

static class Program
{
    static readonly string[] Keys = { "ModelName", "Version", "ReleaseDate", "SystemFlag" };

    static int Main(string[] args)
    {
        if (args.Length != 2 || (args[0] != "-check" && args[0] != "-flash"))
            return 3;
        if (!File.Exists(args[1]))
            return 1;

        var fields = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(args[1]))
        {
            int eq = line.IndexOf('=');
            if (eq > 0)
                fields[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
        int flag;
        foreach (string key in Keys)
            if (!fields.ContainsKey(key) || fields[key].Length == 0)
                return 2;
        if (!int.TryParse(fields["SystemFlag"], out flag))
            return 2;

        if (args[0] == "-check")
            foreach (string key in Keys)
                Console.WriteLine(key + "=" + fields[key]);
        return 0;
    }
}
