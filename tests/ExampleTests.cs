/*
 * Calls Program.Main in-process with output and error captured into one writer. The tests check
 * the exit code and text for a good run and for three kinds of failure.
 */
using System;
using System.IO;
using com.ixbeza.MotionWorksIEC.IODrv.Example;
using Xunit;

public class ExampleTests
{
    static (int, string) Run(params string[] args)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetError(output);
        int rc = Program.Main(args);
        return (rc, output.ToString().Trim());
    }

    [Fact]
    public void FindsTheDriverByNameAndReadsBackWhatItWrote()
    {
        // LIODrv with 1,0,2,4 uses the same params for both groups, so the written value is read
        // back.
        Assert.Equal((0, "LIODrv: wrote 1234 to output group 0, read 1234 from input group 0"), Run("LIODrv", "1,0,2,4", "1234"));
    }

    [Fact]
    public void WrongUseUnknownNameAndShortParamsFail()
    {
        Assert.StartsWith("usage:", Run("LIODrv", "1,0,x", "5").Item2);
        // Known names are listed sorted.
        Assert.Equal((1, "unknown driver Foo; known: AIODrv, ECIODrv, ESIODrv, LIODrv, MBCIODrv, MBSIODrv, SNIODrv"), Run("Foo", "1", "5"));
        // AIODrv takes three params, so "1,2" makes Init throw. Main catches this and returns 1.
        Assert.Equal((1, "AIODrv: Init failed: Index was outside the bounds of the array."), Run("AIODrv", "1,2", "5"));
    }
}
