using UnityEngine;

namespace M3
{
	/// <summary>
	/// Editor hint: a string field holding a key of the AudioLib.
	/// </summary>
	public class AudioLibKeyAttribute : PropertyAttribute {}
}
