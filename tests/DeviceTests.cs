/*
 * Checks the device-facing managers: notification registration and the rate prompt in
 * ADUtilServiceManager, GameCenterManager with nobody signed in, and posting and restoring the
 * game state through GameStateManager and AmazonS3Binding. The answers come through static events,
 * so each test adds its handlers and removes them in finally, so that they cannot fire in later
 * tests. Answers arrive only after EngineLoop steps, not during the call, which is why the tests
 * assert before and after a step. The S3 tests read and write GameStateManager's private
 * credentials by field name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvbeDor;
using Raltero;
using UnityEngine;
using Xunit;

public class DeviceTests : GameTest
{
	static bool Logged(string line)
	{
		// Matches a whole logged line exactly, under a lock on the history list itself.
		lock (Debug.history)
			return Debug.history.Contains(line);
	}

	[Fact]
	public void NotificationRegistrationAndTheRatePromptRaiseTheManagersEventsWhenTheDeviceAnswers()
	{
		ADUtilServiceManager.MakeAlive();
		string token = null, button = null;
		Action<string> onToken = delegate (string t) { token = t; };
		Action<string> onButton = delegate (string b) { button = b; };
		ADUtilServiceManager.remoteRegistrationDidSucceed += onToken;
		ADUtilServiceManager.alertRateInAppClickedButton += onButton;
		try
		{
			var types = ADRemoteNotificationType.Alert | ADRemoteNotificationType.Badge | ADRemoteNotificationType.Sound;
			ADUtilServiceManager.RegisterForRemoteNotifcations("", types);
			ADUtilServiceManager.AskForReview("https://example.invalid/app", "Enjoying the game?", "Rate it", "Rate", "Later", "No thanks");
			// Nothing answers during the calls themselves; the prompt marks the game as rating the
			// app until it is answered.
			Assert.Null(token);
			Assert.True(GameStatus.RatingApp);

			EngineLoop.Step(Frame);
			// After one frame, the token is 64 lower-case hex characters.
			Assert.Matches("^[0-9a-f]{64}$", token);
			Assert.Equal(types, ADUtilServiceManager.getEnabledRemoteNotificationTypes());
			// The prompt is answered with its last button, "No thanks"; after that, no review
			// needs showing.
			Assert.Equal("No thanks", button);
			Assert.False(GameStatus.RatingApp);
			Assert.False(ADUtilServiceManager.NeedToShowReview());
		}
		finally
		{
			ADUtilServiceManager.remoteRegistrationDidSucceed -= onToken;
			ADUtilServiceManager.alertRateInAppClickedButton -= onButton;
		}
	}

	[Fact]
	public void RegisteringForNoTypesFailsOnceAndUnregisteringClearsTheTypes()
	{
		ADUtilServiceManager.MakeAlive();
		// MakeAlive is called twice, yet the answers below show one fail for one request.
		ADUtilServiceManager.MakeAlive();
		var answers = new List<string>();
		Action<string> onFail = delegate (string e) { answers.Add("fail"); };
		Action<string> onToken = delegate (string t) { answers.Add("token"); };
		ADUtilServiceManager.remoteRegistrationDidFail += onFail;
		ADUtilServiceManager.remoteRegistrationDidSucceed += onToken;
		try
		{
			ADUtilServiceManager.RegisterForRemoteNotifcations("", ADRemoteNotificationType.None);
			// Two frames are stepped, and still only one fail comes.
			EngineLoop.Step(2, Frame);
			Assert.Equal(new[] { "fail" }, answers);

			ADUtilServiceManager.RegisterForRemoteNotifcations("", ADRemoteNotificationType.Badge);
			EngineLoop.Step(Frame);
			// After the token has come, unregistering sets the types back to None.
			ADUtilServiceManager.UnRegisterForRemoteNotifcations();
			Assert.Equal(new[] { "fail", "token" }, answers);
			Assert.Equal(ADRemoteNotificationType.None, ADUtilServiceManager.getEnabledRemoteNotificationTypes());
		}
		finally
		{
			ADUtilServiceManager.remoteRegistrationDidFail -= onFail;
			ADUtilServiceManager.remoteRegistrationDidSucceed -= onToken;
		}
	}

	[Fact]
	public void AScorePostedWithNobodySignedInIsReportedAsNotSent()
	{
		GameCenterManager.MakeAlive();
		bool? reported = null, signedIn = null;
		// The score is reported before any sign-in; both callbacks answer false at once, since
		// nothing is stepped before the asserts.
		GameCenterManager.ReportScore(4200, delegate (bool ok) { reported = ok; });
		GameCenterManager.AuthenticateUser(delegate (bool ok) { signedIn = ok; });
		GameCenterManager.ShowLeaderboardUI();

		Assert.False(reported);
		Assert.False(signedIn);
		Assert.False(GameCenterManager.IsUserAuthenticated());
	}

	[Fact]
	public void ThePostedGameStateIsRestoredOnAnotherDeviceAndNothingForAKeyNeverPosted()
	{
		StartGame();
		var posts = new List<bool>();
		var restores = new List<bool>();
		AmazonS3Binding.OnGameStatePostedToS3 onPosted = delegate (bool ok) { posts.Add(ok); };
		AmazonS3Binding.OnGameStateRestoredFromS3 onRestored = delegate (bool ok) { restores.Add(ok); };
		AmazonS3Binding.OnStatePosted += onPosted;
		AmazonS3Binding.OnStateRestored += onRestored;
		try
		{
			Player.AddCoins(1234);
			int coins = Player.GetCoins();
			Loader.GameStateManager.PostGameStateOnS3();
			// Up to 100 frames for the post to answer.
			Assert.True(EngineLoop.StepUntil(() => posts.Count > 0, Frame, 100));
			Assert.Equal(new[] { true }, posts);

			// Another device: a fresh data folder beside the first.
			string key = EvbeDorUtilities.getPlayerKey();
			S3CredentialsResponse credentials = Get<S3CredentialsResponse>(Loader.GameStateManager, "m_credentials");
			// The second device's data folder is named device2 and sits in the same parent folder
			// as the first one.
			UseDataFolder(Path.Combine(Path.GetDirectoryName(DataPath), "device2"));
			AmazonS3Binding.configureAmazonS3(credentials, GameStateManager.GameStateFilePath);
			AmazonS3Binding.restoreGameStateFromS3(key);
			// Restores answer in the order they were asked: the posted key gives true, and a key
			// never posted gives false.
			AmazonS3Binding.restoreGameStateFromS3("never-posted");
			Assert.True(EngineLoop.StepUntil(() => restores.Count == 2, Frame, 100));
			Assert.Equal(new[] { true, false }, restores);
			// Loading the restored file gives back the coins counted before the post.
			Loader.GameStateManager.LoadGameState();
			Assert.Equal(coins, Player.GetCoins());
		}
		finally
		{
			AmazonS3Binding.OnStatePosted -= onPosted;
			AmazonS3Binding.OnStateRestored -= onRestored;
		}
	}

	[Fact]
	public void CredentialsAreKeptUntilTheyExpireAndNothingIsPostedWithoutAKnownPlayer()
	{
		StartGame();
		GameStateManager state = Loader.GameStateManager;
		var posts = new List<bool>();
		AmazonS3Binding.OnGameStatePostedToS3 onPosted = delegate (bool ok) { posts.Add(ok); };
		AmazonS3Binding.OnStatePosted += onPosted;
		try
		{
			state.PostGameStateOnS3();
			Assert.True(EngineLoop.StepUntil(() => posts.Count == 1, Frame, 100));
			var kept = Get<S3CredentialsResponse>(state, "m_credentials");
			state.PostGameStateOnS3();
			Assert.True(EngineLoop.StepUntil(() => posts.Count == 2, Frame, 100));
			// A second post before expiry uses the very same credentials object.
			Assert.Same(kept, Get<S3CredentialsResponse>(state, "m_credentials"));

			// An expire_time of 0 makes the next post fetch new credentials.
			kept.expire_time = 0;
			state.PostGameStateOnS3();
			Assert.True(EngineLoop.StepUntil(() => posts.Count == 3, Frame, 100));
			Assert.NotSame(kept, Get<S3CredentialsResponse>(state, "m_credentials"));
			Assert.Equal(new[] { true, true, true }, posts);

			// The server refuses credentials to a player key it does not know; without a key nothing is asked.
			Set(state, "m_credentials", null);
			UtilityBinding.storePlayerKey("unknown-player");
			state.PostGameStateOnS3();
			UtilityBinding.deletePlayerKey();
			state.PostGameStateOnS3();
			Assert.True(EngineLoop.StepUntil(() => Logged("Warning: No S3 credentials; the game state stays local."), Frame, 100));
			// Five more frames make sure no late post answer comes: the count stays 3 and the
			// credentials stay null after both refused attempts.
			EngineLoop.Step(5, Frame);
			Assert.Equal(3, posts.Count);
			Assert.Null(Get<S3CredentialsResponse>(state, "m_credentials"));
		}
		finally
		{
			AmazonS3Binding.OnStatePosted -= onPosted;
		}
	}
}
