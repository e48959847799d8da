/*
 * Looks up powerup definitions and shared sound clips from a PowerupConfig asset loaded from
 * Resources on first access and cached in a static field. Powerups are found either by requirement
 * through the serializable dictionary or by effect with a linear scan of its entries.
 */
using System;
using UnityEngine;
using Altitude.Game;

namespace M3
{
    /// <summary>
    /// A lookup table for the powerups.
    /// </summary>
    public class PowerupConfig : ScriptableObject
    {
        /// <summary>
        /// A named, non-generic subclass of the generic dictionary, so Unity can serialize it as an
        /// asset field.
        /// </summary>
        [Serializable]
        public class PowerupTypeDictionary : SerializableDictionary<PowerupRequirement, PowerupType>
        {
        }

        // a static accessor
        private static PowerupConfig instance = null;

        public PowerupTypeDictionary powerupTypes;

        public float extendTimeDuration = 5.0f;

        public InfoClip powerupCreatedSFX;
        public InfoClip mysteryBoxAppeared;

        public static PowerupType GetPowerup(PowerupRequirement requirement)
        {
            return GetInstance().powerupTypes.Get(requirement);
        }

        public static PowerupType GetPowerup(PowerupEffect effect)
        {
            PowerupTypeDictionary powerups = GetInstance().powerupTypes;

            // Scans in stored order and returns the first type with that effect, or null when none
            // matches. Later entries with the same effect are never returned.
            foreach (PowerupType type in powerups.prefabs)
            {
                if (type.effect == effect)
                    return type;
            }

            return null;
        }

        public static float GetExtendTimeDuration()
        {
            return GetInstance().extendTimeDuration;
        }

        public static InfoClip GetPowerupCreatedSFX()
        {
            return GetInstance().powerupCreatedSFX;
        }

        public static InfoClip GetMysteryBoxAppearedSFX()
        {
            return GetInstance().mysteryBoxAppeared;
        }

        private static PowerupConfig GetInstance()
        {
            if (null == instance)
            {
                instance = Resources.Load<PowerupConfig>("PowerupConfig");
            }

            return (instance);
        }
    }

    /// <summary>
    /// Defines the details about how to spawn and use a powerup.
    /// </summary>
    [Serializable]
    public class PowerupType
    {
        public string name;

        public PowerupRequirement requirement;
        public PowerupEffect effect;

        public int scoreBonus;
        public GameObject effectPrefab;
        public GameObject affectedPrefab;

        public InfoClip matchSFX;
    }
}
