// Stand-in for the vendor's driver installer InstDrv.exe (a device driver can't be installed here):
// it installs nothing and reports success.
using System;

static class Program
{
    static int Main()
    {
        Console.WriteLine("InstDrv stand-in: no driver to install.");
        return 0;
    }
}
