// Stand-in for the engine part reached as Bootstrap.b().bt; member names are the engine's own.
namespace Velbebex.GarraRio
{
    public class Bt
    {
        public Jp jp { get; } = new Jp();
    }
}
