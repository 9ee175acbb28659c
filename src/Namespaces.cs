// The namespaces streaming imports for the match state and the simulation.
namespace GameState { }

namespace Simulation
{
    /// <summary>
    /// The match simulation; isPlay while the pieces are moving.
    /// </summary>
    public class Simulator
    {
        public static Simulator Instance = new Simulator();
        public bool isPlay;
    }
}
