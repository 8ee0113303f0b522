// Stand-in for the scope device: no hardware is present, so it is the one device the engine has.
namespace Velbebex.GarraRio
{
    public class StandInDevice
    {
    }
}
