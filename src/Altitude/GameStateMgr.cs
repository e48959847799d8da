using System.Collections.Generic;

namespace Altitude.Game
{
	/// <summary>
	/// Holds the game states by name and runs the current one. There is no current state until
	/// the first SetNextState.
	/// </summary>
	public class GameStateMgr
	{
		Dictionary<string, GameState> states = new Dictionary<string, GameState>();
		GameState currentState;
		string nextStateName;

		public void AddState(GameState state)
		{
			states[state.GetName()] = state;
		}

		/// <summary>
		/// The switch happens in the next Update, so a state that asks for another during its own
		/// Update finishes that frame first. Asking for the current state enters it again.
		/// </summary>
		public void SetNextState(string name)
		{
			nextStateName = name;
		}

		/// <summary>
		/// Switches first when a next state is pending (Exit the old, Enter the new), then runs the
		/// current state's Update.
		/// </summary>
		public void Update()
		{
			if (nextStateName != null)
			{
				string name = nextStateName;
				nextStateName = null;

				GameState next;
				if (states.TryGetValue(name, out next))
				{
					if (currentState != null)
					{
						currentState.Exit();
					}
					currentState = next;
					currentState.Enter();
				}
				else
				{
					Util.LogError("GameStateMgr: no state named {0}", name);
				}
			}

			if (currentState != null)
			{
				currentState.Update();
			}
		}
	}
}
