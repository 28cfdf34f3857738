using System;
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{

    /// <summary>
    /// The event starts with an empty handler, so OnGameCenterFinishLogout can raise it without a
    /// null check.
    /// </summary>
    public static event Action OnGameCenterDidLogout = () => { };

    private static GameCenterManager s_instance = null;
    private static GameObject s_gameObject = null;
    private System.Action<bool> s_authenticatedCallback = null;


    /// <summary>
    /// Every reported score goes to this single leaderboard id.
    /// </summary>
    private static readonly string LEADERBOARDID = "1";

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    // Use this function when you need to create a GameCenterManager instance
    public static void MakeAlive()
    {
        if (s_instance == null)
        {
            s_instance = FindObjectOfType(typeof(GameCenterManager)) as GameCenterManager;
            //if failed to find instance, create new instance
            if (s_instance == null)
            {
                s_gameObject = new GameObject("GameCenterManager");
                s_instance = s_gameObject.AddComponent<GameCenterManager>();
            }
        }
    }

    public static bool IsUserAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    /// <summary>
    /// Authenticate to Apple Game Service "GameCenter"
    /// Note: before this method, it should init the GameCenterManager MakeAlive()
    /// Note: we can use this method during the login process. 
    /// </summary>
    /// <param name="completionHandler"></param>
    public static void AuthenticateUser(Action<bool> completionHandler)
    {
        // When the user is already authenticated, completionHandler is never called, so callers
        // must not wait on it in that case.
        if (!IsUserAuthenticated())
        {
            Social.localUser.Authenticate(completionHandler);
        }
    }

    /// <summary>
    /// Posts to GameCenter request API
    /// </summary>
    /// <param name = "scoreToReport" ></param>
    /// <param name = "completionHandler" ></param>
	public static void ReportScore(long scoreToReport, Action<bool> completionHandler)
    {
        Social.ReportScore(scoreToReport, LEADERBOARDID, completionHandler);
    }

    public static void ShowLeaderboardUI()
    {
        // This does nothing when the user is not authenticated.
        if (IsUserAuthenticated())
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void OnGameCenterFinishLogout()
    {
        OnGameCenterDidLogout();
    }
}
