using System;

// Does the native host's part for 005: each name given on the command line goes through both
// functions, and what came back is printed.
static class Program
{
    static void Main(string[] args)
    {
        foreach (string name in args)
        {
            int[] physical = null;
            string[] logical = null;
            string normalized = Module1.NormalizeSegmentName(name);
            string parsed = Module1.ParseSegmentName(name, ref physical, ref logical);
            Console.WriteLine("{0}: normalized {1}, parsed {2}, physical {{{3}}}, logical {{{4}}}", name, normalized, parsed,
                physical == null ? "" : string.Join(",", physical), logical == null ? "" : string.Join(",", logical));
        }
    }
}
