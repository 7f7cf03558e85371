/*
 * Stand-in for the motion/PLC runtime's library types that the drivers use. The runtime itself
 * can't be had here; these hold only the members that the drivers and their loader read.
 */
using System;

namespace Eclr
{
    /// <summary>Marks a class that the runtime hosts as a native driver.</summary>
    public sealed class NativeAttribute : Attribute
    {
    }

    /// <summary>Marks a method that the runtime calls through its managed interface.</summary>
    public sealed class ManagedAttribute : Attribute
    {
    }
}

namespace Eclr.Pcos
{
    /// <summary>Names a driver class; the runtime finds the driver by this name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IODriverAttribute : Attribute
    {
        public IODriverAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace System.Iec61131Lib
{
    /// <summary>One configured input or output group, as the runtime hands it to Init.</summary>
    public class IOGroup
    {
        public ushort[] param;
        public uint size;
    }
}
