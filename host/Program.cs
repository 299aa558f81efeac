using System;

// The start: does the engine's part and no more (see README.md).
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("host: no scene yet");
        return 0;
    }
}
