using System;
using UnityEngine;

namespace PRITANEX
{
    /// <summary>
    /// One kind of gem on the board: its id, how often it is picked and the prefab it is built from.
    /// </summary>
    [Serializable]
    public class GemType
    {
        public string id;
        public int weight = 1;
        public string prefabName;

        [NonSerialized]
        GameObject prefab;

        /// <summary>
        /// Loads the prefab from Resources; a missing prefab leaves a blank, inactive placeholder gem.
        /// </summary>
        public void LoadPrefabs()
        {
            prefab = string.IsNullOrEmpty(prefabName) ? null : Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                prefab = new GameObject(id);
                prefab.SetActive(false);
                Gem gem = prefab.AddComponent<Gem>();
                gem.animator = prefab.AddComponent<Animator>();
                gem.spriteRenderer = prefab.AddComponent<SpriteRenderer>();
                // The placeholder lives outside any scene so every round can clone it.
                UnityEngine.Object.DontDestroyOnLoad(prefab);
            }
        }

        /// <summary>
        /// The template to clone; loaded again when it was destroyed, e.g. by an engine reset.
        /// </summary>
        public GameObject GetPrefab()
        {
            if (prefab == null)
            {
                LoadPrefabs();
            }
            return prefab;
        }
    }
}
