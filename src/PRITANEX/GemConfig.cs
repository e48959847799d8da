/*
 * Game-wide gem settings stored as a ScriptableObject asset named GemConfig under Resources,
 * loaded on first access and read through static getters. It holds movement and burst timings,
 * sound clips with match pitch settings, animator state names and the list of gem types. Each gem
 * type's prefabs are loaded when the asset is enabled. GetWeightedGemTypeList builds an array in
 * which each type appears as many times as its weight.
 */
using UnityEngine;
using Altitude.Game;
using System.Collections.Generic;

namespace PRITANEX
{
    public class GemConfig : ScriptableObject
    {
        static GemConfig instance = null;

        public int score = 0;
        public float startingDropSpeed = 10.0f;
        public float dropGravity = 50f;
        public float switchDuration = .2f;
        public float burstDuration = .2f;

        public InfoClip swapSFX;
        public InfoClip swapFailSFX;
        public InfoClip fallSFX;
        public InfoClip[] matchSFX;

        /// <summary>
        /// Pitch settings for match sounds: a starting value, an upper bound and a step.
        /// </summary>
        public float matchStartingPitch = 1.0f;
        public float matchMaxPitch = 2.0f;
        public float matchPitchInterval = 0.1f;

        public List<GemType> gemTypes;

        public string idleStateName;
        public string bounceStateName;
        public string hintStateName;
        public string dropStateName;
        public string burstStateName;
        public string showHintParameterName;

        public static int GetScore()
        {
            return GetInstance().score;
        }

        public static float GetStartingDropSpeed()
        {
            return GetInstance().startingDropSpeed;
        }

        public static float GetDropGravity()
        {
            return GetInstance().dropGravity;
        }

        public static float GetSwitchDuration()
        {
            return GetInstance().switchDuration;
        }

        public static float GetBurstDuration()
        {
            return GetInstance().burstDuration;
        }

        /// <summary>
        /// A linear search by id that returns the first match, or null if none matches.
        /// </summary>
        public static GemType GetGemType(string id)
        {
            List<GemType> gemTypes = GetInstance().gemTypes;
            foreach (var gemType in gemTypes)
            {
                if (gemType.id.Equals(id))
                    return gemType;
            }

            return null;
        }

        public static GemType[] GetGemTypes()
        {
            return GetInstance().gemTypes.ToArray();
        }

        /// <summary>
        /// Example: type A with weight 3 and type B with weight 1 give an array of length 4. It is
        /// filled from the end of the type list first, so the result is [B, A, A, A].
        /// </summary>
        public static GemType[] GetWeightedGemTypeList()
        {
            GemType[] gemTypes = GetGemTypes();

            int totalWeight = 0;
            for (int i = gemTypes.Length - 1; i >= 0; --i)
            {
                GemType gemType = gemTypes[i];
                totalWeight += gemType.weight;
            }

            GemType[] weightedList = new GemType[totalWeight];
            for (int i = 0, j = gemTypes.Length - 1; j >= 0 && i < totalWeight; --j)
            {
                GemType gemType = gemTypes[j];
                // Each type fills exactly as many slots as its weight, so i ends equal to
                // totalWeight.
                for (int k = gemType.weight - 1; k >= 0; --k)
                {
                    weightedList[i] = gemType;
                    ++i;
                }
            }

            return weightedList;
        }

        /// <summary>
        /// An empty array returns null. Random.Range with int arguments excludes the maximum, so
        /// the picked index runs from 0 to Length-1.
        /// </summary>
        public static InfoClip GetMatchSFX()
        {
            InfoClip[] matchSFX = GetInstance().matchSFX;

            if (matchSFX.Length == 0)
            {
                return null;
            }

            int index = Random.Range(0, matchSFX.Length);
            return matchSFX[index];
        }

        public static InfoClip GetSwapSFX()
        {
            return GetInstance().swapSFX;
        }

        public static InfoClip GetSwapFailSFX()
        {
            return GetInstance().swapFailSFX;
        }

        public static InfoClip GetFallSFX()
        {
            return GetInstance().fallSFX;
        }

        public static string GetStateNameIdle()
        {
            return GetInstance().idleStateName;
        }

        public static string GetStateNameBounce()
        {
            return GetInstance().bounceStateName;
        }

        public static string GetStateNameHint()
        {
            return GetInstance().hintStateName;
        }

        public static string GetStateNameDrop()
        {
            return GetInstance().dropStateName;
        }

        public static string GetStateNameBurst()
        {
            return GetInstance().burstStateName;
        }

        public static string GetStateParameterShowHint()
        {
            return GetInstance().showHintParameterName;
        }

        public static float GetMatchStartingPitch()
        {
            return GetInstance().matchStartingPitch;
        }

        public static float GetMatchMaxPitch()
        {
            return GetInstance().matchMaxPitch;
        }

        public static float GetMatchPitchInterval()
        {
            return GetInstance().matchPitchInterval;
        }

        /// <summary>
        /// Loads the asset from Resources on the first call and keeps it in the static field for
        /// later calls.
        /// </summary>
        static GemConfig GetInstance()
        {
            if (null == instance)
            {
                instance = Resources.Load<GemConfig>("GemConfig");
            }
            return instance;
        }

        /// <summary>
        /// Unity calls this when the asset loads, which includes the Resources.Load in GetInstance.
        /// It loads the prefabs of each non-null gem type.
        /// </summary>
        void OnEnable()
        {
            foreach (var gemType in gemTypes)
            {
                if (gemType != null)
                    gemType.LoadPrefabs();
            }
        }
    }
}
