// The namespaces streaming imports for the match state and the simulation.
namespace GameState { }
namespace Simulation { }
