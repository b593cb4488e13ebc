using System;

// The start: the game on .NET, driven by commands typed on standard input (see Runner).
internal static class Program {
    static void Main() {
        Runner.paced = true;
        Runner.Run(Console.In, Console.Out);
    }
}
