/*
 * Declares one field of each of several serializable types and adds no behaviour beyond
 * BaseStepBehaviour.
 */
using UnityEngine;

namespace M3
{
	public class TestStepBehaviour : BaseStepBehaviour 
	{
		public int intTest;
		public float floatTest;
		public string stringTest;
		public Sprite spriteTest;
		public Material materialTest;
		public Texture textureTest;
	}
}
