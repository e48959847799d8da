/*
 * Main menu that shows either the tutorial layout or the normal layout, depending on whether the
 * player has seen the tutorial. Start shows the energy count and subscribes to OnEnergyChanged so
 * the count stays current, and OnDestroy unsubscribes. Each time the menu gains focus it refreshes
 * the doll preview, the high score panel and the inbox alert. Normal play checks energy before it
 * opens the boost selector. Tutorial play builds an empty boost selection and moves straight to
 * the given state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// The main menu.
/// </summary>
public class UIMenu : UIM3
{
    public GameObject tutorialObject;
    public GameObject normalObject;
    public GameObject inboxAlertObject;
    public GameObject inboxLoadingObject;
    public GameObject highScoreObject;
    public Text energyText;
    public Text highScoreText;
    public DollCustomizer dollCustomizer;

    public override void Start()
    {
        Player player = Player.GetInstance();
        // The tutorial and normal layouts are mutually exclusive, and the doll customizer only
        // shows with the normal layout.
        bool showTutorial = !player.GetHasSeenTutorial();
        normalObject.SetActive( !showTutorial );
        tutorialObject.SetActive( showTutorial );
        dollCustomizer.gameObject.SetActive( !showTutorial );

        if ( energyText != null )
        {
            energyText.text = player.GetEnergy().ToString();
        }

        player.OnEnergyChanged += OnEnergyChanged;
    }

    public override void OnDestroy()
    {
        // Without this the player's event would keep a handler pointing at the destroyed menu.
        Player.GetInstance().OnEnergyChanged -= OnEnergyChanged;
    }

    public override void OnGainFocus()
    {
        base.OnGainFocus();

        if (dollCustomizer != null)
        {
            dollCustomizer.UpdatePreviewedItems();
            dollCustomizer.UpdateParts();
        }

        int highscore = Player.GetInstance().GetHighScore();

        // The panel only shows for a high score above 0. A score of 0, or a missing text field,
        // hides it.
        if (highScoreText != null && highscore > 0)
        {
            highScoreText.text = highscore.ToString();
            if (highScoreObject != null)
            {
                highScoreObject.SetActive(true);
            }
        }
        else if (highScoreObject != null)
        {
            highScoreObject.SetActive(false);
        }

        if (inboxAlertObject != null)
        {
            inboxAlertObject.SetActive( !Player.GetInstance().GetHasSeenInbox() );
        }
    }

    // Button callbacks.

    /// <summary>
    /// Play has been clicked. Show the boost selector UI.
    /// </summary>
    public void OnPlayClick()
    {
        // At 0 or negative energy the refill window opens instead, so the boost selector needs at
        // least 1 energy.
        if (Player.GetInstance().GetEnergy() <= 0)
        {
            Game.GetUIMgr().Show("UIEnergyRefill");
            return;
        }
        
        Game.GetUIMgr().Show("UIBoostSelector");
    }

    public void OnTutorialPlayClick( string sceneName )
    {
        // The tutorial skips the boost selector, so a BoostsSelected with no boosts is made here.
        // DontDestroyOnLoad keeps it alive after the next state's scene loads.
        GameObject boostHolder = new GameObject( "Boosts Selected" );
        BoostsSelected boosts = boostHolder.AddComponent<BoostsSelected>();
        boosts.boostsMask = BoostType.None;
        DontDestroyOnLoad(boostHolder);

        Game.GetUIMgr().Show("UILoading");
        Game.GetGameStateMgr().SetNextState(sceneName);
    }

    void OnEnergyChanged()
    {
        if (energyText != null)
        {
            energyText.text = Player.GetInstance().GetEnergy().ToString();
        }
    }
}
} /* namespace M3 */
