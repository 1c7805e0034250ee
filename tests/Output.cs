using System;
using System.IO;
using Xunit;

// The plug-ins share one game, one language registry and the console: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class Output
{
    // What the action prints (logs included) while it runs.
    internal static string Of(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(output));
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
