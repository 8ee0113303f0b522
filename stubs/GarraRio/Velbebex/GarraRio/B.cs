// Stand-in for the engine object Bootstrap.b() returns; member names are the engine's own.
namespace Velbebex.GarraRio
{
    public class B
    {
        public B(StandInDevice device)
        {
            Device = device;
            bt = new Bt();
        }

        public StandInDevice Device { get; }

        public Bt bt { get; }
    }
}
