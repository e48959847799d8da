using UnityEngine;

namespace M3
{
	/// <summary>
	/// Base step with an added serialized waitTime.
	/// </summary>
	public class WaitStepBehaviour : BaseStepBehaviour 
	{
		public float waitTime;
	}
}
