// The test project reaches the game's internal classes (SpaceMap, ...), as Unity's own test assemblies do.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Assembly-CSharp.Tests")]
