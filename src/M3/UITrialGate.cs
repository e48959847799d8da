/*
 * Confirming the trial gate simply hands control to GameFlow.LoadPlayerData.
 */
using UnityEngine;

namespace M3
{
    public class UITrialGate : UIM3
    {
        public void OnOkClick()
        {
            GameFlow.LoadPlayerData();
        }
    }
}
