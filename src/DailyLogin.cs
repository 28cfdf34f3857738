/*
 * Checks daily login rewards, but only once the tutorial is complete and the network is available.
 * It runs a coroutine on a borrowed MonoBehaviour that shows a polling popup while it asks the
 * server for the reward state. When the JSON reply says can_login, it opens the daily login popup
 * for the given day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
using JsonFx.Json;
using UnityExtensions;
 
public class DailyLogin
{

    public void InitDailyLogin(MonoBehaviour bh)
    {
        TutorialService tutorialService = EvbeDor.Service.Get<TutorialService>();
        if (!tutorialService.TutorialComplete)
        {
            return;
        }
        if (!EvbeDorUtilities.IsNetworkNotAvailable())
        {
            // This class is not a MonoBehaviour, so bh runs the coroutine.
            bh.StartTask(CheckDailyLogin());
        }
    }

	private IEnumerator CheckDailyLogin () {

        Service.Get<PopupService>().ShowPolling(string.Empty);

        HttpTask request = Service.Get<ServerService>().GetDailyLoginReward(0);
        yield return request.UntilDone;

        // Polling is hidden before the result is checked, so it closes on both success and
        // failure.
        Service.Get<PopupService>().HidePolling();

        if (request.Response.IsSuccess())
        {
            string json = request.Response.GetDecodedResponse();

			D.Warn("Daily login json is " + json);
			Dictionary<string,object> data = JsonReader.Deserialize<Dictionary<string,object>>(json);

            // A null reply or a missing key counts as false; for example
            // {"can_login":true,"login_day":3} opens the popup for day 3.
            bool canLogin = (data != null && data.ContainsKey("can_login")) ? Convert.ToBoolean(data["can_login"]) : false;

			if(canLogin)
			{
				// login_day is read without a key check, so a reply with can_login true must
				// contain it.
				int loginDay = Convert.ToInt32(data["login_day"]);
	            Service.Get<PopupService>().ShowDailyLogin(loginDay);
			}
        }
        else
        {
            D.Error("Daily login Server called failed For url " + request.RequestUri);
        }
	}
}
