// Stand-in for the other of the engine's save formats; its values are the engine's and not known here.
namespace PPS
{
    public enum SaveFormatSecond
    {
    }
}
