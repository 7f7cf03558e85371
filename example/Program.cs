/*
 * Does the runtime's part for one driver: finds it by its IODriver name, creates it, initialises
 * one input and one output group with the same params, opens it, runs a write cycle and a read
 * cycle on group 0, closes it and prints what went out and what came back.
 */
using System;
using System.Iec61131Lib;
using System.Linq;
using System.Reflection;
using Eclr.Pcos;

namespace com.ixbeza.MotionWorksIEC.IODrv.Example
{
    public static class Program
    {
        const string Usage = "usage: dotnet run --project example -- DRIVER PARAMS VALUE   (e.g. LIODrv 1,0,2,4 1234)";

        public static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[2], out int value)
                || !args[1].Split(',').All(p => ushort.TryParse(p, out _)))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            ushort[] param = args[1].Split(',').Select(ushort.Parse).ToArray();

            var drivers = typeof(LIODrv).Assembly.GetTypes()
                .Where(t => t.GetCustomAttribute<IODriverAttribute>() != null)
                .ToDictionary(t => t.GetCustomAttribute<IODriverAttribute>().Name);
            if (!drivers.TryGetValue(args[0], out Type type))
            {
                Console.Error.WriteLine($"unknown driver {args[0]}; known: {string.Join(", ", drivers.Keys.OrderBy(n => n))}");
                return 1;
            }

            dynamic drv = Activator.CreateInstance(type);
            try
            {
                drv.Init(new[] { new IOGroup { param = param, size = 8 } }, new[] { new IOGroup { param = param, size = 8 } });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{args[0]}: Init failed: {e.Message}");
                return 1;
            }
            drv.Open();

            drv.BeginWriteAll();
            drv.BeginWriteGroup(0);
            drv.WriteInt32(0, value);
            drv.EndWriteGroup();
            drv.EndWriteAll();

            drv.BeginReadAll();
            drv.BeginReadGroup(0);
            int read = drv.ReadInt32(0);
            drv.EndReadGroup();
            drv.EndReadAll();

            drv.Close();
            Console.WriteLine($"{args[0]}: wrote {value} to output group 0, read {read} from input group 0");
            return 0;
        }
    }
}
