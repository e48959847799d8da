using UnityEngine;

namespace PRITANEX
{
    /// <summary>
    /// Kept across scenes by GSLoading; the cheat key (back quote) shows the "UICheat" window.
    /// </summary>
    public class CheatListener : MonoBehaviour
    {
        public KeyCode cheatKey = KeyCode.BackQuote;

        void Update()
        {
            if (Input.GetKeyDown(cheatKey))
            {
                Game.GetUIMgr().Show("UICheat");
            }
        }
    }
}
