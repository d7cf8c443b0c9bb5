/*
 * Parses -v, -n and at most one argument. It then builds a graph in which the app vertex has edges
 * to general and to count library vertices, each of which also has an edge to general, sorts the
 * graph topologically and prints each vertex's level. count falls back to 2 when -n is absent or
 * its tail is not a number, and the name falls back to "app". Without -v only the app's line is
 * printed.
 */
using System;
using ZenraTra.General;

namespace Examples
{
    /// <summary>
    /// ZenraTra.General example: reads a command line with CmdParser, then sorts a small build
    /// graph with Dgraph. Try: GeneralExample.exe -v -n:3 app
    /// </summary>
    public static class GeneralExample
    {
        public static int Main(string[] args)
        {
            CmdParser parser = new CmdParser();
            if (!parser.Parse(args, "vn", 1))
            {
                Console.WriteLine("usage: GeneralExample [-v] [-n:count] [name] ({0})", parser.ErrorMessage);
                return 1;
            }
            int count;
            // "-n:3" gives 3, the numeric text after the colon.
            if (!parser.OptionPresent('n') || !parser.Option('n').NumericTail(out count))
                count = 2;
            string name = parser.ArgumentCount > 0 ? parser.GetArgument(0) : "app";

            using (Dgraph graph = new Dgraph())
            {
                Dgraph.Vertex app = new Dgraph.Vertex(graph);
                Dgraph.Vertex general = new Dgraph.Vertex(graph);
                graph.EdgeAdd(app, general);
                for (int i = 0; i < count; i++)
                {
                    Dgraph.Vertex lib = new Dgraph.Vertex(graph);
                    graph.EdgeAdd(app, lib);
                    graph.EdgeAdd(lib, general);
                }
                graph.TopologicalSort(Dgraph.ERelation.Children, true);
                foreach (Dgraph.Vertex v in graph.Entities<Dgraph.Vertex>())
                {
                    string label = v == app ? name : v == general ? "general" : "library " + v.Serial;
                    if (parser.OptionPresent('v') || v == app)
                        Console.WriteLine("{0}: level {1}", label, v.TopLevel);
                }
            }
            return 0;
        }
    }
}
