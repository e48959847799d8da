namespace Altitude.Game
{
	/// <summary>
	/// Counts time up to a limit, in seconds.
	/// </summary>
	public class Counter
	{
		public float limit;
		float elapsed;

		public Counter() : this(0f)
		{
		}

		public Counter(float limit)
		{
			this.limit = limit;
		}

		public void Update(float dt)
		{
			elapsed += dt;
		}

		/// <summary>
		/// True once the time counted reaches the limit.
		/// </summary>
		public bool IsReady()
		{
			return elapsed >= limit;
		}

		/// <summary>
		/// Starts counting again from zero.
		/// </summary>
		public void Reset()
		{
			elapsed = 0f;
		}
	}
}
