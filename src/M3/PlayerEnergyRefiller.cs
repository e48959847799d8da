/*
 * Lives on the persistent object Player.Initialize creates. Every frame while recharging, it turns
 * whole elapsed recharge intervals into energy through Player.SetEnergy, which clamps at max and
 * restarts or stops the interval. Each grant is logged to the audit manager with the amount
 * actually added.
 */
using System;
using UnityEngine;
using Altitude.Game;

namespace M3
{
    /// <summary>
    /// Recharges energy over time.
    /// </summary>
    public class PlayerEnergyRefiller : MonoBehaviour
    {
        /// <summary>
        /// Milliseconds until the next unit, taken from the configured seconds times 1000. It is
        /// negative once overdue and meaningful only while recharging.
        /// </summary>
        public static long RemainingTime
        {
            get
            {
                long startTime = Player.GetInstance().GetEnergyRechargeStartTime();
                long timeToRefill = Convert.ToInt64(PlayerConfig.GetEnergyRechargeTime() * 1000.0d);
                long currentTime = Util.GetTimestamp();
                
                // how long til next refill?
                return startTime + timeToRefill - currentTime;
            }
        }
        
        private void Update()
        {
            Player player = Player.GetInstance();

            if(player.GetIsRechargingEnergy())
            {
                long startTime = player.GetEnergyRechargeStartTime();
                long timeToRefill = Convert.ToInt64(PlayerConfig.GetEnergyRechargeTime() * 1000.0d);
                long currentTime = Util.GetTimestamp();

                // how long til next refill?
                long remaining = startTime + timeToRefill - currentTime;

                // have we earned 1 gem?
                if(remaining <= 0)
                {
                    // Example: a 300 s period is 300000 ms, and 650000 ms elapsed gives 2.
                    // SetEnergy then restarts the interval at the current time.
                    int recharge = Mathf.FloorToInt((currentTime - startTime) / timeToRefill);
                    int energy = player.GetEnergy();
                    player.SetEnergy(energy + recharge);

                    // Logs the change after SetEnergy's clamp. Example: at 4 of max 5 with 2
                    // earned, it records 1.
                    Game.GetAuditMgr().Log(
                        player.GetEnergy() - energy,
                        player.GetEnergy(),
                        AuditItemCode.Energy,
                        AuditEventCode.EnergyRegen
                    );
                }
            }
        }
    }
}
