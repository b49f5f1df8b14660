using System;
using System.IO;
using Xunit;

// The Unity stand-in's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Log
{
    /// <summary>
    /// What the action writes to the log (standard output).
    /// </summary>
    public static string Capture(Action action) {
        var previous = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try {
            action();
        }
        finally {
            Console.SetOut(previous);
        }
        return writer.ToString();
    }
}
