namespace Altitude.Game
{
	/// <summary>
	/// One state of the game flow, known to GameStateMgr by its name.
	/// </summary>
	public abstract class GameState
	{
		string name;

		public GameState(string name)
		{
			this.name = name;
		}

		public string GetName()
		{
			return name;
		}

		public abstract void Enter();

		/// <summary>
		/// Called every frame while this is the current state.
		/// </summary>
		public abstract void Update();

		public abstract void Exit();
	}
}
