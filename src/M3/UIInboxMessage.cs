using UnityEngine;
using System;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// Used to show a PlatformNotification.
/// </summary>
public class UIInboxMessage : MonoBehaviour
{
    /// <summary>Reference to a UI Text instance for the message's title.</summary>
    public Text subjectText;
    /// <summary>Reference to a UI Text instance for the message's content.</summary>
    public Text messageText;
    /// <summary> Reference to a UI Text instance for the message's remaining time before expiration.</summary>
    public Text expiryText;
    /// <summary>Reference to a UI Image instance. Used to show a sprite associated with a message's type.</summary>
    public Image iconImage;
    /// <summary>Reference to a Button instance. Used to claim the attachment included with the message, if any.</summary>
    public Button claimButton;
    /// <summary>Reference to a Button instance. Used to remove the message from the inbox without claiming the attachment.</summary>
    public Button deleteButton;

    /// <summary>Format string used to show the remaining time before expiration.</summary>
    public string expiryTextFormat;
    /// <summary>Text placed in the subject text an ItemReward message does not include a title.</summary>
    public string itemRewardHeader;
    /// <summary>Text placed in the subject text an CurrencyReward message does not include a title.</summary>
    public string currencyRewardHeader;
    /// <summary>Text placed in the subject text an Announcement message does not include a title.</summary>
    public string announcementHeader;

    /// <summary>The message to show.</summary>
    [HideInInspector]
    public PlatformNotification notification;

    /// <summary>
    /// Reload fills every field from notification, so it must be called again whenever notification
    /// changes.
    /// </summary>
    public void Reload()
    {
        if ( notification == null )
        {
            return;
        }

        if (subjectText != null)
        {
            // A fallback header is used only when title is null; an empty title is shown as it is.
            if (notification.title == null)
            {
                // A type not listed here leaves subjectText holding whatever text it had before.
                switch (notification.type)
                {
                    case PlatformNotification.Type.Announcement:
                        subjectText.text = announcementHeader;
                        break;

                    case PlatformNotification.Type.CurrencyReward:
                        subjectText.text = currencyRewardHeader;
                        break;

                    case PlatformNotification.Type.ItemReward:
                        subjectText.text = itemRewardHeader;
                        break;
                }
            }
            else
            {
                subjectText.text = notification.title;
            }
        }

        if (messageText != null)
        {
            messageText.text = notification.message;
        }

        if (expiryText != null)
        {
            // RemainingTime is read twice, so the shown time can be a moment later than the value
            // that passed the check.
            if (notification.RemainingTime > TimeSpan.Zero)
            {
                expiryText.gameObject.SetActive(true);
                TimeSpan remainingTime = notification.RemainingTime;
                // expiryTextFormat takes {0} days, {1} hours and {2} minutes, e.g. 1 day 2 h 30
                // min gives 1, 2, 30.
                expiryText.text = string.Format(expiryTextFormat, remainingTime.Days, remainingTime.Hours, remainingTime.Minutes);
            }
            else
            {
                expiryText.gameObject.SetActive(false);
            }
        }

        // The claim button is shown only for currency and item rewards; delete is always
        // available.
        bool hasReward = notification.type == PlatformNotification.Type.CurrencyReward ||
            PlatformNotification.Type.ItemReward == notification.type;

        if (claimButton != null)
        {
            claimButton.gameObject.SetActive(hasReward);
        }
    }

    public void OnClaimClick()
    {
        Game.GetUIMgr().Show("UILoading");
        // Claim and delete make the same read call; only the callback differs, and OnClaim is the
        // one that grants the attachment.
        AltitudePlatformMgr.Instance.ApiReadNotifications(Player.GetInstance().GetMIN(),
            notification.id, OnClaim);
    }

    public void OnDeleteClick()
    {
        Game.GetUIMgr().Show("UILoading");
        AltitudePlatformMgr.Instance.ApiReadNotifications(Player.GetInstance().GetMIN(),
            notification.id, OnDelete);
    }

    void OnClaim( bool isSuccess )
    {
        Game.GetUIMgr().Hide("UILoading");

        if ( !isSuccess )
        {
            // Any failure to claim or delete shows the share-failure window.
            Game.GetUIMgr().Show("UIFBShareFail");
            return;
        }

        Player player = Player.GetInstance();

        // "gems" and "coins" give currency; an item reward's code names the store item it gives.
        switch (notification.attachmentCode)
        {
            case "gems":
                player.AddGems(notification.attachmentAmount);
                // The audit log is written after adding, so it records the new balance.
                Game.GetAuditMgr().Log(notification.attachmentAmount, player.GetGems(), AuditItemCode.Gem, AuditEventCode.CurrencyAttachment);
                break;

            case "coins":
                player.AddCoins(notification.attachmentAmount);
                Game.GetAuditMgr().Log(notification.attachmentAmount, player.GetCoins(), AuditItemCode.Coin, AuditEventCode.CurrencyAttachment);
                break;

            default:
                if (notification.type == PlatformNotification.Type.ItemReward)
                    player.GiveStoreItem(notification.attachmentCode);
                break;
        }

        // Destroy is deferred to the end of the frame, so notification can still be read by the
        // next line.
        Destroy(gameObject);
        player.RemoveNotification(notification);
    }

    void OnDelete( bool isSuccess )
    {
        Game.GetUIMgr().Hide("UILoading");

        if ( !isSuccess )
        {
            Game.GetUIMgr().Show("UIFBShareFail");
            return;
        }

        Destroy(gameObject);
        Player.GetInstance().RemoveNotification(notification);
    }
}
} /* namespace M3 */
