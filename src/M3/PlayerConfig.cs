/*
 * Exposes tuning values from a ScriptableObject asset named PlayerConfig, loaded from Resources on
 * first access and cached in a static field. Player reads the starting values, the maximum energy
 * and the debug flag, and PlayerEnergyRefiller reads the recharge period.
 */
using UnityEngine;
using Altitude.Game;

namespace M3
{
    /// <summary>
    /// Configurable player data.
    /// </summary>
    public class PlayerConfig : ScriptableObject
    {
        // a static accessor
        private static PlayerConfig instance = null;

        public static bool DebugSaves
        {
            get { return Instance.debugSaves; }
        }

        public static int StartingCoins
        {
            get { return Instance.startingCoins; }
        }

        public static int StartingEnergy
        {
            get { return Instance.startingEnergy; }
        }

        public static int StartingGems
        {
            get { return Instance.startingGems; }
        }

        public static int MaxEnergy
        {
            get { return Instance.maxEnergy; }
        }

        // SECONDS per gem recharge.
        // e.g., gemsPerXSeconds = 1, secondsPerXGems = 300;
        // 1 gem every 300 seconds.
        // formula is actually secondsPerXGems / gemsPerXSeconds
        public static double GetEnergyRechargeTime()
        {
            // Double division keeps fractions. Example: 2 per 300 seconds gives 150, and 2 per 301
            // gives 150.5.
            PlayerConfig config = Instance;
            double gemsRecharged = config.gemsPerXSeconds;
            double periodToRecharge = config.secondsPerXGems;
            return periodToRecharge / gemsRecharged;
        }

        public static int EnergyRefillGemCost
        {
            get { return Instance.energyRefillGemCost; }
        }

        public static int GemsPerXSeconds
        {
            get { return Instance.gemsPerXSeconds; }
        }

        public static int SecondsPerXGems
        {
            get { return Instance.secondsPerXGems; }
        }

        public int startingCoins;
        public int startingEnergy;
        public int startingGems;
        public int maxEnergy;
        
        public int energyRefillGemCost;
        public int gemsPerXSeconds = 1;
        public int secondsPerXGems = 300;

        public bool debugSaves;

        /// <summary>
        /// Loads the asset once; later calls reuse the cached reference until the domain reloads.
        /// </summary>
        private static PlayerConfig Instance
        {
            get
            {
                if (null == instance) {
                    instance = Resources.Load<PlayerConfig>("PlayerConfig");
                }
                
                return( instance );
            }
        }
    }
}
