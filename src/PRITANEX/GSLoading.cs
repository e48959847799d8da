/*
 * A transient loading state. On its first update it makes sure one persistent CheatListener object
 * exists, then asks the state manager to move to the Menu state.
 */
using UnityEngine;

namespace PRITANEX
{
    public class GSLoading : Altitude.Game.GameState
    {
        public GSLoading(string _name) : base(_name)
        {

        }

        public override void Enter()
        {
            Altitude.Game.Util.Log("Inside " + GetName() + ":Enter");
        }

        public override void Update()
        {
            SpawnCheatListener();
            Game.GetGameStateMgr().SetNextState("Menu");
        }

        public override void Exit()
        {

        }

        /// <summary>
        /// Creates the listener only when none is found. DontDestroyOnLoad keeps the new one across
        /// later scene loads, so the lookup stops duplicates if this state runs again.
        /// </summary>
        private void SpawnCheatListener()
        {
            CheatListener listener = GameObject.FindObjectOfType<CheatListener>();
            if(null == listener)
            {
                GameObject go = new GameObject("[CheatListener]", typeof(CheatListener));
                GameObject.DontDestroyOnLoad(go);
            }
        }
    }
}
