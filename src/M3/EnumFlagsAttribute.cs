using UnityEngine;

namespace M3
{
	/// <summary>
	/// Editor hint: show an enum field as a multi-select flags mask.
	/// </summary>
	public class EnumFlagsAttribute : PropertyAttribute {}
}
