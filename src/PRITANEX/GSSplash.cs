/*
 * A game state whose Enter, Update and Exit do nothing. GameFlow.ConnectionLost sends the game
 * back to it under the name "Splash".
 */
using UnityEngine;

namespace PRITANEX
{
    public class GSSplash : Altitude.Game.GameState
    {
        public GSSplash(string _name) : base(_name)
        {

        }

        public override void Enter()
        {

        }

        public override void Update()
        {

        }

        public override void Exit()
        {

        }
    }
}
