// Stand-in for UnityEngine.Physics: owned and filled by the physics stand-in.
namespace UnityEngine
{
    public static partial class Physics
    {
        internal static void Simulate()
        {
        }
    }
}
