// Stand-in for Unity's engine API: KeyCode (the keys the game reads, Unity's numbering).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		BackQuote = 96,
		S = 115
	}
}
