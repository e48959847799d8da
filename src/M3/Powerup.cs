using UnityEngine;

namespace M3
{
    /// <summary>
    /// A powerup component holding its powerup type.
    /// </summary>
    public class Powerup : MonoBehaviour
    {
        /// <summary>
        /// Set on the prefab or in the inspector; this component only carries it.
        /// </summary>
        public PowerupType type;
    }
}
