/*
 * Shows the prize won from the mystery box. On enable it picks one of three sources: the tutorial
 * reward, the real-world reward (outside the tutorial when rewardToDisplay is null), or the
 * rewardToDisplay that UIMysteryBox set. It fills the prize text, sprite and instructions, and
 * replaces the prize model from the last showing. Continue goes to the ratings prompt after a
 * real-world prize, and to the game over screen otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// Displays information about a won prize.
/// </summary>
public class UIMysteryBoxResult : UIM3
{
    public Text prizeText;
    public Image prizeImage;
    public GameObject prizeContainer;
    public Text instructionText;

    /// <summary>
    /// NonSerialized keeps Unity from saving this field, so it holds only what UIMysteryBox assigns
    /// at runtime. Null outside the tutorial means a real-world prize.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public MysteryBoxConfig.Reward rewardToDisplay;

    /// <summary>
    /// The prize object now in the container, kept so the next spawn can destroy it first.
    /// </summary>
    GameObject spawnedPrize;

    /// <summary>
    /// Clear on click.
    /// </summary>
    public void OnContinueClick()
    {
        Game.GetUIMgr().Show( IsRealWorldReward ? "UIRatingsPrompt" : "UIGameOver" );
    }

    bool IsRealWorldReward
    {
        get
        {
            bool isTutorialShowing = Game.GetTutorialMgr().IsTutorialShowing();
            // While the tutorial shows this is always false. Outside it, a null rewardToDisplay
            // gives true.
            return (!isTutorialShowing && null == rewardToDisplay);
        }
    }

    void OnEnable()
    {
        if ( Game.GetTutorialMgr().IsTutorialShowing() )
        {
            MysteryBoxConfig.TutorialReward tutorialReward = MysteryBoxConfig.Instance.tutorialReward;

            if (prizeText != null)
            {
                prizeText.text = tutorialReward.prizeText;
            }

            if (prizeImage != null)
            {
                prizeImage.sprite = tutorialReward.sprite;
            }

            if (instructionText != null)
            {
                instructionText.text = tutorialReward.instructionText;
            }

            SpawnPrizePrefab(tutorialReward.prizePrefab);
        }

        // If real world prize
        else if (IsRealWorldReward)
        {
            MysteryBoxConfig.RealWorldReward realWorldReward = MysteryBoxConfig.Instance.realWorldReward;

            if (prizeText != null)
            {
                prizeText.text = realWorldReward.prizeText;
            }

            if (prizeImage != null)
            {
                prizeImage.sprite = realWorldReward.sprite;
            }

            if (instructionText != null)
            {
                instructionText.text = realWorldReward.instructionText;
            }

            SpawnPrizePrefab(realWorldReward.prizePrefab);
        }
        else
        {
            // This branch is reached only outside the tutorial with rewardToDisplay not null, so
            // it can be read directly.
            if (prizeText != null)
            {
                prizeText.text = rewardToDisplay.prizeText;
            }

            if (prizeImage != null)
            {
                prizeImage.sprite = rewardToDisplay.sprite;
            }

            if (instructionText != null)
            {
                instructionText.text = rewardToDisplay.instructionText;
            }

            SpawnPrizePrefab(rewardToDisplay.prizePrefab);
        }
    }

    void SpawnPrizePrefab(GameObject prefab)
    {
        // The prize shown last time goes first.
        if (spawnedPrize != null)
        {
            Destroy(spawnedPrize);
        }

        // The old prize is already gone, so a missing container or prefab leaves the container
        // empty.
        if (null == prizeContainer || null == prefab)
        {
            return;
        }

        // The prefab is created at the origin, then parented below.
        GameObject newObject = Instantiate(prefab,
            Vector3.zero, Quaternion.identity) as GameObject;
        // worldPositionStays is false so the prize keeps its prefab layout inside the container.
        newObject.transform.SetParent(prizeContainer.transform, false);
        spawnedPrize = newObject;
    }
}
} /* namespace M3 */
