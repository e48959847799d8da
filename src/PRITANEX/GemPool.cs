/*
 * Pools inactive gem GameObjects in one list per gem type id, so cleared gems are reused instead
 * of built again. Initialize makes this the static current pool and preloads preloadCount gems per
 * type; Get pops the newest stored gem or creates one, and Put deactivates a gem, reparents it
 * here and files it under its type's id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRITANEX
{
    /// <summary>
    /// Keeps cleared gems, per gem type, to reuse them instead of building new ones.
    /// </summary>
    public class GemPool : MonoBehaviour
    {
        static GemPool current = null;

        public int preloadCount = 10;

        Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

        public static GemPool GetCurrent()
        {
            return current;
        }

        public void Initialize()
        {
            current = this;
            foreach (GemType type in GemConfig.GetGemTypes())
            {
                for (int i = 0; i < preloadCount; ++i)
                {
                    Put(Create(type));
                }
            }
        }

        /// <summary>
        /// Hands out an inactive gem of the type, pooled or new; the caller places and activates it.
        /// </summary>
        public Gem Get(GemType type)
        {
            List<GameObject> gems;
            if (pool.TryGetValue(type.id, out gems) && gems.Count > 0)
            {
                // Taking from the end makes removal cheap and the pool last-in, first-out.
                GameObject gemObject = gems[gems.Count - 1];
                gems.RemoveAt(gems.Count - 1);
                return gemObject.GetComponent<Gem>();
            }
            return Create(type).GetComponent<Gem>();
        }

        public void Put(GameObject gemObject)
        {
            gemObject.SetActive(false);
            gemObject.transform.SetParent(transform, false);

            string id = gemObject.GetComponent<Gem>().GetGemType().id;
            List<GameObject> gems;
            if (!pool.TryGetValue(id, out gems))
            {
                gems = new List<GameObject>();
                pool[id] = gems;
            }
            gems.Add(gemObject);
        }

        GameObject Create(GemType type)
        {
            GameObject gemObject = Instantiate(type.GetPrefab());
            gemObject.SetActive(false);
            gemObject.name = type.id;
            // Put files gems by GetGemType().id, so each new gem gets its type here.
            gemObject.GetComponent<Gem>().SetType(type);
            return gemObject;
        }

        void OnDestroy()
        {
            // Only the owning pool clears the static slot, so destroying an older pool leaves a
            // newer one registered.
            if (current == this)
            {
                current = null;
            }
        }
    }
}
