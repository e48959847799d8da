using UnityEngine;

namespace M3
{
	/// <summary>
	/// Editor hint: a string field holding a DollPartOption id.
	/// </summary>
	public class DollPartOptionAttribute : PropertyAttribute {}
}
