/*
 * Starts the program by passing the command-line arguments to the render bootstrapper first, then
 * running an Hra built from them and disposing it afterward.
 */
using Simulation2;
using System;

namespace JalnoNex
{
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Scenery.RenderBootstrapper.Initialize(args);
            using (var game = new Hra(args))
                game.Run();
        }
    }
}
