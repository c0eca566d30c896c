// Stand-in for the vendor's ChangeLogo.exe, which can't be had here.
//   ChangeLogo.exe <BIOS file> <logo BMP> <new BIOS file>
// Writes the new BIOS file as the BIOS file's bytes followed by the logo's bytes. Exit codes: 0 written,
// 1 BIOS file missing, 2 logo missing or not a BMP, 3 wrong command line; no file is written on failure.
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 3)
            return 3;
        if (!File.Exists(args[0]))
            return 1;
        if (!File.Exists(args[1]))
            return 2;
        byte[] logo = File.ReadAllBytes(args[1]);
        if (logo.Length < 2 || logo[0] != 'B' || logo[1] != 'M')
            return 2;

        using (var output = new FileStream(args[2], FileMode.Create))
        {
            byte[] rom = File.ReadAllBytes(args[0]);
            output.Write(rom, 0, rom.Length);
            output.Write(logo, 0, logo.Length);
        }
        return 0;
    }
}
