// Stand-in for the Unity engine: the player and the tests reach the engine's internal state.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]
[assembly: InternalsVisibleTo("Tests")]
