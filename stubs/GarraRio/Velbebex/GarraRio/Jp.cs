// Stand-in for the engine's file part reached as Bootstrap.b().bt.jp; member names are the engine's own.
namespace Velbebex.GarraRio
{
    public class Jp
    {
        public Eo eo { get; } = new Eo();
    }
}
