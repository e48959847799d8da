using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace M3
{
/// <summary>
/// Show and allow claiming of notifications.
/// </summary>
public class UIInbox : UIM3
{
    // Reference to a prefab to instantiate for each notification in the player's inbox.
    [Header("References")]
    public GameObject inboxMessagePrefab;

    // Reference to the container object the inbox messages spawn in.
    [Header("Internals")]
    public Transform messageContainer;

    // An object that shows when the player has no messages.
    public GameObject noMessagesIndicator;

    List<GameObject> inboxMessageObjects = new List<GameObject>();

    public override void OnGainFocus()
    {
        base.OnGainFocus();

        Player player = Player.GetInstance();

        // Clear the alert indicator.
        player.SetHasSeenInbox(true);

        // Marking the inbox as seen before the rebuild clears the menu alert even if the rebuild
        // returns early.
        OnGetNotifications( player.GetNotifications() );
    }

    void OnGetNotifications(IList<PlatformNotification> notifications)
    {
        if (null == messageContainer || null == inboxMessagePrefab)
        {
            return;
        }

        // Existing rows are reused in order and extra rows are hidden, so the row count only
        // grows; e.g. 5 rows and 3 notices leave 3 rows shown and 2 hidden.
        inboxMessageObjects.RemoveAll(row => row == null);
        int currentObjectCount = inboxMessageObjects.Count;
        int received = notifications.Count;
        for (int i = 0; i < currentObjectCount || i < received; ++i)
        {
            PlatformNotification notification = null;
            if (i < received)
            {
                notification = notifications[i];
            }

            GameObject messageObject = null;
            if (i < currentObjectCount)
            {
                messageObject = inboxMessageObjects[i];
            }

            if (notification != null)
            {
                if (null == messageObject)
                {
                    // Destroyed rows were dropped and new rows are added at the end, so row i lines up
                    // with notification i.
                    messageObject = Instantiate(inboxMessagePrefab);
                    messageObject.transform.SetParent(messageContainer, false);
                    inboxMessageObjects.Add(messageObject);
                }
                else
                {
                    messageObject.SetActive(true);
                }

                UIInboxMessage message = messageObject.GetComponent<UIInboxMessage>();
                if (message != null)
                {
                    message.notification = notification;
                    message.Reload();
                }
            }
            else
            {
                if (messageObject != null)
                {
                    // Hidden rows stay as children of the container and are not destroyed.
                    messageObject.SetActive(false);
                }
            }
        }
    }

    void Update()
    {
        if (noMessagesIndicator != null)
        {
            // Hidden rows do not count, so the indicator shows once no row is shown.
            noMessagesIndicator.SetActive(!inboxMessageObjects.Exists(row => row != null && row.activeSelf));
        }
    }
}
} /* namespace M3 */
