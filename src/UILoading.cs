/*
 * Loading window that shows an ad each time it gains focus. The sprite comes from AdsMgr.NextAd,
 * and when none comes the image is hidden. A tap opens the current ad's link when it has one.
 */
using UnityEngine.UI;
using Altitude.Game;
using UnityEngine;

/// <summary>
/// Loading screen.
/// </summary>
public class UILoading : UIWindow
{
    // References:

    public Image adSpace; // Image showing the current ad

    public override void OnGainFocus()
    {
        base.OnGainFocus();

        OnChangeAd();
    }

    private void OnChangeAd()
    {
        Debug.LogWarning("Call AdsMgr.NextAd() here.");
        Sprite adSprite = AdsMgr.NextAd(adSpace);
        if(adSprite == null)
        {
            // Only the alpha changes, so the image keeps its place in the layout but is invisible.
            adSpace.color = new Color(adSpace.color.r, adSpace.color.g, adSpace.color.b, 0.0f);
            Debug.Log("adSprite is null");
            return;
        }
        Debug.Log("adSprite is not null! = " + adSprite.ToString());
        adSpace.sprite = adSprite;
        adSpace.color = new Color(adSpace.color.r, adSpace.color.g, adSpace.color.b, 255.0f);
    }

    public void OnTapAd()
    {
        string link = AdsMgr.CurrentAdLink();
        // A null or empty link makes the tap do nothing.
        if ( !string.IsNullOrEmpty(link) )
        {
            Application.OpenURL(link);
        }
    }
}
