namespace Altitude.Game
{
	/// <summary>
	/// An int kept masked in memory (XOR with a random key per value), so a memory scan does not
	/// find the plain number. Converts to and from int.
	/// </summary>
	public struct SecureInt
	{
		int key;
		int masked;

		public SecureInt(int value)
		{
			key = System.Random.Shared.Next();
			masked = value ^ key;
		}

		public int Get()
		{
			return masked ^ key;
		}

		public static implicit operator int(SecureInt value)
		{
			return value.Get();
		}

		public static implicit operator SecureInt(int value)
		{
			return new SecureInt(value);
		}

		public override string ToString()
		{
			return Get().ToString();
		}
	}
}
