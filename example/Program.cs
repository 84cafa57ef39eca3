using System;
using LicenseReader;

namespace Example
{
    /// <summary>
    /// Finds the key for the developer ID given as the only argument, then prints its device ID
    /// cell and whether it is a valid Dalvator key. Stops where a call returns false.
    /// </summary>
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string developerId = args.Length > 0 ? args[0] : "";

            if (!KeyManager.initializeAPIPacket() || !KeyManager.initializeKey()
                || !KeyManager.findFirstKey(developerId))
            {
                return;
            }
            Console.WriteLine("Device ID: " + KeyManager.readKeyValueatAddress(Common.MEMCELL_DEVID));
            Console.WriteLine("Valid Dalvator key: " + KeyManager.isValidDalvatorKey());
        }
    }
}
