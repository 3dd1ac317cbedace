using System;
using Valneza.Utils.LorneNia;

namespace Valneza.Examples
{
    /// <summary>
    /// Tries the libraries by hand: "fac FILE" runs shared-file access control on FILE.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "fac")
                return Fac(args[1]);
            Console.Error.WriteLine("usage: fac FILE");
            return 2;
        }

        static int Fac(string file)
        {
            LorneNia fac = new LorneNia();
            fac.OnFACStatusChanged += delegate(LorneNia sender, FACEventArgs e)
            {
                Console.WriteLine("event: {0}, owner {1} {2}, queue {3}", e.Status, e.OwnerName, e.OwnerID, e.UsersCntInQueue);
            };
            Console.WriteLine("StartFAC: " + fac.StartFAC(file));
            Console.WriteLine("commands: status, wait, takeover, valid, access, stop");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                switch (line.Trim())
                {
                    case "status":
                        string owner;
                        int queue;
                        FAC_RES res = fac.GetCurrentStatus(out owner, out queue);
                        Console.WriteLine("GetCurrentStatus: {0}, owner {1}, queue {2}", res, owner, queue);
                        break;
                    case "wait":
                        Console.WriteLine("Wait: " + fac.Wait());
                        break;
                    case "takeover":
                        Console.WriteLine("TakeOver: " + fac.TakeOver());
                        break;
                    case "valid":
                        Console.WriteLine("IsValidFileVersion: " + fac.IsValidFileVersion());
                        break;
                    case "access":
                        Console.WriteLine("HasWriteAccessPermision: " + fac.HasWriteAccessPermision());
                        break;
                    case "stop":
                        fac.StopFAC();
                        Console.WriteLine("StopFAC");
                        return 0;
                }
            }
            fac.StopFAC();
            return 0;
        }
    }
}
