/*
 * Holds the player's broadcast and personal inbox messages fetched from the server, and syncs read
 * and claimed states back to it. GetInboxData sends a request, and its response replaces both
 * lists, flags the broadcast items, refreshes the HUD unread count and then runs the stored
 * callback. UpdateServerInboxData sends the player's four pending id lists. On success, those ids
 * are set to 2 in the matching player dictionaries and the lists are cleared. The query methods
 * read the two lists and leave claimed personal messages out of the visible totals, while read and
 * claimed checks go to the player record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

public class InboxService : CSingleton
{
    #region members
    /// <summary>
    /// Callback held between GetInboxData and its response. A second request before the reply
    /// overwrites it, and it is cleared only after a successful reply has run it.
    /// </summary>
    private GalnovoAction m_tempAction;
    /// <summary>
    /// Personal messages; claimed ones stay in this list but are left out of GetAllInboxObject and
    /// GetInboxCount.
    /// </summary>
    private List<InboxObject> m_inboxPlayerObjectList = new List<InboxObject>();
    private List<InboxObject> m_inboxBroadcastObjectList = new List<InboxObject>();
	#endregion
	
	#region Properties
	
	public List<InboxObject> InboxBroadcastObjectList
	{
		get { return m_inboxBroadcastObjectList; }
	}
	
	public List<InboxObject> InboxPlayerObjectList
	{
		get { return m_inboxPlayerObjectList; }
	}
	
	#endregion

    #region events
    private void Awake()
    {

    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }
    #endregion

	#region Server Service 
	public void UpdateServerInboxData()
    {
        GamePlayer player = GameUtility.GetGamePlayer();
        // The four pending id lists are sent as they are; they are emptied only once the server
        // reports success.
        Service.Get<ServerService>().UpdateServerInboxData(
            player.inboxBroadcastReadServerUpdateList,
            player.inboxPlayerReadServerUpdateList,
            player.inboxBroadcastClaimedServerUpdateList,
            player.inboxPlayerClaimedServerUpdateList,
            0,
            UpdateServerInboxDataResponse
            );
    }

    private void UpdateServerInboxDataResponse(object[] param)
    {
        HttpResponse response = param[0] as HttpResponse;
        // On failure nothing changes, so the same ids are sent again by the next update.
        if (response.IsSuccess())
        {
            // player's server records have been updated
            // we can now remove the in-mem list we were holding
            // at the end of the foreach we move it over to the corresponding server record dictionaries
            GamePlayer player = GameUtility.GetGamePlayer();
            foreach (int id in player.inboxPlayerReadServerUpdateList)
            {
                // Only ids already recorded in the dictionary get their value set to 2; ids
                // missing from it are skipped. Remove followed by Add gives the same result as
                // assigning through the indexer.
                if (player.inboxPlayerReadDictionary.ContainsKey(id))
                {
                    player.inboxPlayerReadDictionary.Remove(id);
                    player.inboxPlayerReadDictionary.Add(id, 2);
                }
            }
            foreach (int id in player.inboxPlayerClaimedServerUpdateList)
            {
                if (player.inboxPlayerClaimedDictionary.ContainsKey(id))
                {
                    player.inboxPlayerClaimedDictionary.Remove(id);
                    player.inboxPlayerClaimedDictionary.Add(id, 2);
                }
            }
            foreach (int id in player.inboxBroadcastReadServerUpdateList)
            {
                if (player.inboxBroadcastReadDictionary.ContainsKey(id))
                {
                    player.inboxBroadcastReadDictionary.Remove(id);
                    player.inboxBroadcastReadDictionary.Add(id, 2);
                }
            }
            foreach (int id in player.inboxBroadcastClaimedServerUpdateList)
            {
                if (player.inboxBroadcastClaimedDictionary.ContainsKey(id))
                {
                    player.inboxBroadcastClaimedDictionary.Remove(id);
                    player.inboxBroadcastClaimedDictionary.Add(id, 2);
                }
            }

            // after updating the newly read and claimed rewards, reset the in-mem lists
            player.inboxPlayerReadServerUpdateList.Clear();
            player.inboxPlayerClaimedServerUpdateList.Clear();
            player.inboxBroadcastReadServerUpdateList.Clear();
            player.inboxBroadcastClaimedServerUpdateList.Clear();

            // set isDirty flag so that this is saved to local disk
            player.IsDirty = true;
        }
    }
    public void GetInboxData(GalnovoAction callback = null)
    {
        // No request is made while the network is unavailable, and in that case the callback is
        // never run.
        if (!EvbeDorUtilities.IsNetworkNotAvailable())
        {
            // save the arg, since this is an asynchronous request
            m_tempAction = callback;
            // fire server request
            Service.Get<ServerService>().GetInboxData(0, GetInboxDataResponse);
        }
    }

    private void GetInboxDataResponse(object[] param)
    {
        HttpResponse response = param[0] as HttpResponse;
        if (response.IsSuccess())
        {
            // clear master list
            m_inboxBroadcastObjectList.Clear();
            m_inboxPlayerObjectList.Clear();

            string str = response.GetDecodedResponse();
            Debug.Log(str);

            // The same response text is deserialized twice, once per wrapper type, and each
            // wrapper reads only its own top-level field.
            UpdateBroadcastInboxResponse resp = JsonFx.Json.JsonReader.Deserialize<UpdateBroadcastInboxResponse>(str);
            if (resp.broadcast_inbox != null)
            {
                foreach (InboxObject inbox in resp.broadcast_inbox)
                {
                    m_inboxBroadcastObjectList.Add(inbox);
                    // Only broadcast items get this flag set here.
                    inbox.isBroadcast = true;
                }
            }

            UpdatePlayerInboxResponse resp1 = JsonFx.Json.JsonReader.Deserialize<UpdatePlayerInboxResponse>(str);
            if (resp1.player_inbox != null)
            {
                foreach (InboxObject inbox in resp1.player_inbox)
                {
                    m_inboxPlayerObjectList.Add(inbox);
                }
            }
            // send an update here
            Service.Get<HUDService>().UpdateUnreadInboxCount();

            //if there was a callback store it then clear it out
            if (m_tempAction != null)
            {
                // Runs after the lists and the HUD are updated, so the callback sees the new data.
                // It is dropped afterwards, so it runs only once.
                m_tempAction.InvokeEvent();
                m_tempAction = null;
            }
        }
    }
	#endregion
	
	#region Service Methods
	/// <summary>
	/// Returns a new list holding every broadcast item, then the unclaimed player items. For
	/// example, 3 broadcast items and 4 player items with one claimed give 6, the same as
	/// GetInboxCount.
	/// </summary>
	public List<InboxObject> GetAllInboxObject()
    {
        List<InboxObject> returnList = new List<InboxObject>();
        returnList.AddRange(m_inboxBroadcastObjectList);
        foreach (InboxObject inb in m_inboxPlayerObjectList)
        {
            if (inb.IsRewardClaimed())
            {
                continue;
            }
            returnList.Add(inb);
        }
        return returnList;
    }

    public InboxObject GetInboxObject(bool isBroadcast, int messageID)
    {
        List<InboxObject> tempList;
        if (isBroadcast)
            tempList = m_inboxBroadcastObjectList;
        else
            tempList = m_inboxPlayerObjectList;

        // Returns the first match by MessageID in the chosen list, or null when there is none.
        for (int i = 0; i < tempList.Count; i++)
        {
            if (tempList[i].MessageID == messageID)
                return tempList[i];
        }
        return null;
    }

    public bool IsInboxEmpty()
    {
        if (GetInboxCount() > 0) return false;
        return true;
    }

    public int GetInboxCount()
    {
        // Broadcast items always count; player items count only while they are unclaimed.
        return m_inboxBroadcastObjectList.Count + GetPlayerUnclaimedInboxCount();
    }

    private int GetPlayerUnclaimedInboxCount()
    {
        int unclaimedPlayerObjects = 0;
        foreach (InboxObject player in m_inboxPlayerObjectList)
        {
            if (!player.IsRewardClaimed())
            {
                unclaimedPlayerObjects++;
            }
        }

        return unclaimedPlayerObjects;
    }

    /// <summary>
    /// Unlike GetInboxCount, this includes claimed player items when they are unread. For example,
    /// 2 unread broadcast items and 1 unread claimed player item give 3.
    /// </summary>
    public int GetUnreadInboxCount()
    {
        int count = 0;
        foreach (InboxObject inbox in m_inboxBroadcastObjectList)
        {
            if (!inbox.IsRead())
            {
                count += 1;
            }
        }
        foreach (InboxObject inbox in m_inboxPlayerObjectList)
        {
            if (!inbox.IsRead())
            {
                count += 1;
            }
        }
        return count;
    }

    public bool RemoveInboxObjectByMessageID(bool isBroadcast, int messageID)
    {
        // Returns false when no item with that id is in the chosen list.
        InboxObject inbox = GetInboxObject(isBroadcast, messageID);
        if (inbox == null)
        {
            return false;
        }
        return RemoveInboxObject(inbox);
    }

    public bool RemoveInboxObject(InboxObject obj)
    {
        // Chooses the list from the object's own flag, and returns false when the object isn't in
        // that list.
        if (obj.IsBroadcast)
            return m_inboxBroadcastObjectList.Remove(obj);
        else
            return m_inboxPlayerObjectList.Remove(obj);
    }

    public bool IsInboxRead(bool isBroadcast, int messageID)
    {
        // Answers from the player's stored records, not from the fetched lists.
        return GameUtility.GetGamePlayer().IsInboxRead(isBroadcast, messageID);
    }

    public bool HasRewardBeenClaimedBefore(bool isBroadcast, int messageID)
    {
        return GameUtility.GetGamePlayer().IsInboxClaimed(isBroadcast, messageID);
    }
    #endregion
}

/// <summary>
/// Wrapper whose field name matches the broadcast array in the inbox response JSON.
/// </summary>
[Serializable]
public sealed class UpdateBroadcastInboxResponse
{
    public List<InboxObject> broadcast_inbox;
}

/// <summary>
/// Wrapper whose field name matches the personal array in the inbox response JSON.
/// </summary>
[Serializable]
public sealed class UpdatePlayerInboxResponse
{
    public List<InboxObject> player_inbox;
}
