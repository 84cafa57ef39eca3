/* Stand-in for the SuperPro key's client interface: the native SX32W.dll, its driver and the USB
 * licence key behind them, a device that can't be had here. It holds only the members that
 * KeyManager calls and behaves as a machine with the driver installed and no key attached:
 * formatting the packet and initialising answer OK, no unit is ever found and no cell can be
 * read. It holds no key and no cell values, and nothing makes it find one. */
using System;

namespace LicenseReader
{
    public class Superpro
    {
        public const ushort OK = 0;

        /* Status answered when no key is attached */
        private const ushort UNIT_NOT_FOUND = 3;

        public static byte[] packet = new byte[1028];

        public static UInt32 RNBOsproFormatPacket(byte[] packet, ushort packetSize)
        {
            return OK;
        }

        public static ushort RNBOsproInitialize(byte[] packet)
        {
            return OK;
        }

        public static ushort RNBOsproFindFirstUnit(byte[] packet, ushort developerId)
        {
            return UNIT_NOT_FOUND;
        }

        public static ushort RNBOsproRead(byte[] packet, ushort address, ref ushort value)
        {
            return UNIT_NOT_FOUND;
        }
    }
}
