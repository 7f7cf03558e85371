/*
 * Stand-in for the devices behind the drivers (analog modules, the local IO rack, ServoNet and the
 * Modbus TCP and EtherNet/IP peers), which can't be had here. Each device is a plain block of
 * memory, found by its name.
 */
using System.Collections.Concurrent;

namespace Eclr.Pcos
{
    public static class IODevices
    {
        private static readonly ConcurrentDictionary<string, byte[]> devices = new ConcurrentDictionary<string, byte[]>();

        /// <summary>
        /// The memory of the device of that name: zeroed 65,536 bytes made on first use, and the
        /// same array for that name afterwards.
        /// </summary>
        public static byte[] Memory(string name)
        {
            return devices.GetOrAdd(name, _ => new byte[65536]);
        }
    }
}
