/*
 * Drives a friend search screen: the player types another player's key, the text is upper-cased
 * and checked when it is submitted or when the field loses focus, and the search button is enabled
 * only for a non-empty key that is not the player's own. Pressing the button sends a server search
 * whose callback either offers an add-friend popup or shows a not-found error. Adding a friend
 * checks existing friendship and friend capacity before calling the player's AddFriend. The button
 * is disabled while a request is out and re-enabled when its response arrives.
 */
using EvbeDor;
using JsonFx.Json;
using UnityEngine;

public class SocialSearchPage : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel yourIdLabel;
    public UILabel playerKeyLabel;
    public UILabel searchIdLabel;
    public UIInput searchField;
    public UIButton searchButton;

    private void Start()
    {
        titleLabel.text = Text.Get("SEARCH_FRIENDS");

        // Without a game player the key label keeps its scene text, and the empty check below
        // decides the layout either way.
        if (GameUtility.GetGamePlayer() != null)
        {
            yourIdLabel.text = Text.Get("YOUR_ID");
            playerKeyLabel.text = GameUtility.GetGamePlayer().game_user_id;
        }

        // When no key is shown, the ID caption is blanked and the field and button move up 80
        // units to close the gap left by the empty row.
        if (string.IsNullOrEmpty(playerKeyLabel.text))
        {
            yourIdLabel.text = string.Empty;

            searchField.transform.localPosition += new Vector3(0f, 80f);
            searchButton.transform.localPosition += new Vector3(0f, 80f);
        }

        searchIdLabel.text = Text.Get("SEARCH_ID");

        // Handlers are attached once here, and the button starts disabled until one of them
        // validates the text.
        searchField.onSubmit += onSubmit;
        searchField.onSelected += onSelected;

        searchButton.isEnabled = false;
    }

    /// <summary>
    /// Clears the field and disables the button, so the page comes back blank when it is shown
    /// again.
    /// </summary>
    private void OnDisable()
    {
        searchField.text = string.Empty;
        searchButton.isEnabled = false;
    }

    /// <summary>
    /// Typing the player's own key clears the field instead of searching. Otherwise the button
    /// stays disabled after sending until SearchFriendByPlayerKeyResponse re-enables it. When the
    /// network is unavailable only a popup appears, and the button returns only after the text is
    /// validated again.
    /// </summary>
    public void SearchButtonPressed()
    {
        if (searchField.text.Equals(GameUtility.GetGamePlayer().game_user_id))
        {
            searchField.text = string.Empty;
            searchButton.isEnabled = false;
            return;
        }

        Debug.Log("startSearch for " + searchField.text);

        if (!EvbeDorUtilities.IsNetworkNotAvailable())
        {
            Service.Get<PopupService>().ShowPolling(string.Empty);
            Service.Get<ServerService>().SearchFriendByPlayerKey(searchField.text, 0, SearchFriendByPlayerKeyResponse);
        }
        else
        {
            Service.Get<PopupService>().ShowNetworkUnAvailable();
        }

        searchButton.isEnabled = false;
    }

    /// <summary>
    /// Rejects empty text and the player's own key. Callers upper-case the text first, and the
    /// comparison with the player's key is case-sensitive.
    /// </summary>
    private bool isValidKey(string text)
    {
        if (text.Length <= 0)
        {
            return false;
        }

        if (text.Equals(GameUtility.GetGamePlayer().game_user_id))
        {
            return false;
        }

        return true;
    }

    private void onSubmit(string val)
    {
        searchField.text = val.ToUpper();
        searchButton.isEnabled = isValidKey(searchField.text);
    }

    /// <summary>
    /// Only losing focus normalizes and validates the text; gaining focus changes nothing.
    /// </summary>
    private void onSelected(bool selected)
    {
        if (!selected)
        {
            searchField.text = searchField.text.ToUpper();
            searchButton.isEnabled = isValidKey(searchField.text);
        }
    }

    /// <summary>
    /// Hides the polling overlay and re-enables the button before reading the result. success
    /// becomes true only when the HTTP call succeeded, the body is non-empty and it deserializes to
    /// a non-null SocialPlayer. Every other path ends in the not-found popup.
    /// </summary>
    public void SearchFriendByPlayerKeyResponse(object[] param)
    {
        // response received
        Service.Get<PopupService>().HidePolling();
        searchButton.isEnabled = true;

        HttpResponse response = param[0] as HttpResponse;

        bool success = false;

        if (response.IsSuccess())
        {
            Debug.Log("SearchFriendByPlayerKeyResponse success");
            Debug.Log(response.GetDecodedResponse());

            string decoded = response.GetDecodedResponse();
            if (!string.IsNullOrEmpty(decoded))
            {
                SocialPlayer p = JsonReader.Deserialize<SocialPlayer>(decoded);

                if (p != null)
                {
                    success = true;
                    // The Add button's callback captures p and hands it to AddFriend; Cancel has
                    // no callback.
                    Service.Get<PopupService>().ShowGenericSocialPopup(
                        Text.Get("ADD_AS_FRIEND_TITLE"),
                        p,
                        Text.Get("BUTTON_ADD"),
                        delegate(object[] action) {
                            AddFriend(p);
                        },
                        Text.Get("BUTTON_CANCEL"),
                        null,
                        false
                    );
                }
            }
        }

        if (!success)
        {
            Debug.Log("SearchFriendByPlayerKeyResponse failed");
            Service.Get<PopupService>().ShowErrorPopup(
                Text.Get("UNABLE_TO_FIND_PLAYER_TITLE"), 
                Text.Get("UNABLE_TO_FIND_PLAYER_BODY"),
                ErrorType.OtherErrors, 
                Text.Get("BUTTON_OK"),
                null,
                true
            );
        }
    }

    /// <summary>
    /// Clears the search first, whatever the outcome. An existing friend is reported without
    /// adding. Otherwise capacity is checked before GamePlayer.AddFriend is called, and a false
    /// result from it shows an add error.
    /// </summary>
    public void AddFriend(SocialPlayer p)
    {
        searchField.text = string.Empty;
        searchButton.isEnabled = false;

        if (GameUtility.GetGamePlayer().IsFriend(p.playerKey))
        {
            Service.Get<PopupService>().ShowGeneralPopup(
                Text.Get("FRIEND_EXISTS_TITLE"), 
                Text.Get("FRIEND_EXISTS_BODY"), 
                ErrorType.OtherErrors, 
                Text.Get("BUTTON_OK"),
                null,
                string.Empty,
                null,
                true
            );
        }
        else
        {
            if (GameUtility.GetGamePlayer().HasCapacityForNewFriend())
            {
                bool success = GameUtility.GetGamePlayer().AddFriend(p);
                if (success)
                {
                    Service.Get<PopupService>().ShowGeneralPopup(
                        Text.Get("FRIEND_ADDED_TITLE"), 
                        Text.Get("FRIEND_ADDED_BODY"), 
                        ErrorType.OtherErrors, 
                        Text.Get("BUTTON_OK"),
                        null,
                        string.Empty,
                        null,
                        true
                    );
                }
                else
                {
                    Service.Get<PopupService>().ShowErrorPopup(
                        Text.Get("ERROR_ADDING_FRIEND_TITLE"), 
                        Text.Get("ERROR_ADDING_FRIEND_BODY"),
                        ErrorType.OtherErrors, 
                        Text.Get("BUTTON_OK"),
                        null,
                        true
                    );
                }
            }
            else
            {
                Service.Get<PopupService>().ShowErrorPopup(
                    Text.Get("NOT_ENOUGH_FRIEND_CAPACITY_TITLE"),
                    Text.Get("NOT_ENOUGH_FRIEND_CAPACITY_BODY"),
                    ErrorType.OtherErrors, 
                    Text.Get("BUTTON_OK"),
                    null,
                    true
                );
            }
        }
    }
}
