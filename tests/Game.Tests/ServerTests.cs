using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using UniFramework.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The maker's server (version check, cloud save) and analytics, against the server stand-in.</summary>
public class ServerTests : IDisposable
{
	static readonly HttpClient client = new HttpClient();

	public void Dispose()
	{
		LocalServer.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_VERSION", null);
	}

	/// <summary>Starts the server stand-in on a free port, as the start does for GAME_SERVER_URL.</summary>
	static GameServer.Server Serve()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:0");
		return LocalServer.StartIfLocal();
	}

	static UserInfo Local { get { return SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo(); } }

	static string SaveUrl(GameServer.Server server)
	{
		return server.Url + "/v1-4-0-gamedata?x-bribevel-token=" + PPLoginMemberInfo.GetPPAccessToken();
	}

	/// <summary>The save the server holds for the logged-in player.</summary>
	static UserInfo ServerSave(GameServer.Server server)
	{
		return JsonUtility.FromJson<UserInfo>(client.GetStringAsync(SaveUrl(server)).Result);
	}

	/// <summary>Stores a save on the server for the logged-in player, as another device would.</summary>
	static void PostSave(GameServer.Server server, UserInfo info)
	{
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, SaveUrl(server));
		request.Headers.Add("X-BRIBEVEL-TOKEN", PPLoginMemberInfo.GetPPAccessToken());
		request.Content = new StringContent(JsonUtility.ToJson(info), Encoding.UTF8, "application/json");
		Assert.True(client.SendAsync(request).Result.IsSuccessStatusCode);
	}

	/// <summary>Starts the game against the server and waits until the save merged at login has been sent back.</summary>
	static void ToTitleSynced(GameServer.Server server, bool keepSave = false)
	{
		Game.ToTitle(keepSave: keepSave, serverUrl: server.Url);
		Game.WaitFor(() => Game.Logged("Succeed to save data"), 5);
	}

	static string Label(string button)
	{
		return Game.Find(button).GetComponentInChildren<Text>().text;
	}

	[Fact]
	public void NewerOptionalVersionAsksPlayOrUpdateOnceThenGoesOn()
	{
		GameServer.Server server = Serve();
		server.ServerVersion = "1.5.0";
		Game.Start(serverUrl: server.Url);
		Game.WaitFor(() => Game.Loaded("CommonPopup"), 5);
		Assert.Equal("Play", Label("selectable2Buttons0"));
		Assert.Equal("Update", Label("selectable2Buttons1"));
		Assert.False(Game.Logged("success login"));

		Game.Run("tap selectable2Buttons0");
		Game.WaitFor(() => Game.Interactable("tapToStart"), 10);
		Assert.False(Game.Loaded("CommonPopup"));
		Assert.Equal("1.5.0", Local.skipAppVersion);

		// The skipped version is not asked again on the next start
		Game.ToTitle(keepSave: true, serverUrl: server.Url);
		Assert.True(Game.Logged("skip version 1.5.0"));
		Assert.False(Game.Loaded("CommonPopup"));
	}

	[Fact]
	public void RequiredUpdateOffersOnlyUpdateWhichOpensTheStore()
	{
		GameServer.Server server = Serve();
		server.ServerVersion = "1.5.0";
		server.UpgradeRequired = true;
		Game.Start(serverUrl: server.Url);
		Game.WaitFor(() => Game.Loaded("CommonPopup"), 5);
		Assert.Equal("Update", Label("button1"));
		Assert.Null(Game.Find("selectable2Buttons0"));

		Game.Run("tap button1", "wait 2");
		Assert.True(Game.Logged("OpenURL: market://details?id=com.example.cookpuzzle"));
		Assert.False(Game.Logged("success login"));
		Assert.False(Game.Interactable("tapToStart"));
	}

	[Fact]
	public void VersionsAreComparedByNumberNotByText()
	{
		// Set through the server's setting: 1.10.0 is newer than 1.4.0
		Environment.SetEnvironmentVariable("GAME_SERVER_VERSION", "1.10.0");
		GameServer.Server server = Serve();
		Game.Start(serverUrl: server.Url);
		Game.WaitFor(() => Game.Loaded("CommonPopup"), 5);

		// 1.3.12 is older: the game goes on to the login
		server.ServerVersion = "1.3.12";
		Game.ToTitle(serverUrl: server.Url);
		Assert.True(Game.Logged("Succeed version check"));
		Assert.False(Game.Loaded("CommonPopup"));
	}

	[Fact]
	public void HigherServerSaveReplacesLocalAndStageSelectSendsTheSave()
	{
		GameServer.Server server = Serve();
		ToTitleSynced(server);
		Assert.True(Game.Logged("Succeed version check"));
		Assert.Equal(Local.saveCount, ServerSave(server).saveCount);

		// Another device saved later: on the next start its save replaces the local one and is sent back
		UserInfo other = JsonUtility.FromJson<UserInfo>(JsonUtility.ToJson(Local));
		other.coinAmount = 500;
		other.saveCount = 10;
		PostSave(server, other);
		ToTitleSynced(server, true);
		Assert.Equal(500, Local.coinAmount);
		Assert.Equal(500, JsonUtility.FromJson<UserInfo>(PlayerPrefs.GetString(UserDataManager.USER_DATA_KEY)).coinAmount);
		Assert.Equal(11, ServerSave(server).saveCount);

		Game.Run("tap tapToStart", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
		Game.WaitFor(() => ServerSave(server).saveCount == Local.saveCount, 5);  // the last save is still on its way
		UserInfo sent = ServerSave(server);
		Assert.True(sent.saveCount > 11);
		Assert.Equal(Local.saveCount, sent.saveCount);
		Assert.Equal(500, sent.coinAmount);
	}

	[Fact]
	public void LocalSaveIsKeptUnlessTheServerOneIsNewer()
	{
		// Equal saveCount: the local save stays
		GameServer.Server server = Serve();
		Game.ToTitle(serverUrl: server.Url);
		Local.coinAmount = 30;
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		UserInfo other = JsonUtility.FromJson<UserInfo>(JsonUtility.ToJson(Local));
		other.coinAmount = 500;
		PostSave(server, other);
		ToTitleSynced(server, true);
		Assert.Equal(30, Local.coinAmount);
		Assert.Equal(30, ServerSave(server).coinAmount);

		// No server: the game starts on its local save
		Game.ToTitle(keepSave: true);
		Assert.True(Game.Logged("failed to load data"));
		Assert.Equal(30, Local.coinAmount);
		Game.Run("tap tapToStart");
		Assert.True(Game.Loaded("StageSelect"));
	}

	[Fact]
	public void LoginStageSelectAndStagePlayEventsAreLoggedWithTheirValues()
	{
		GameServer.Server server = Serve();
		Game.ToTitle(serverUrl: server.Url);
		Local.coinAmount = 120;
		Local.userItems[1].amount = 2;
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();

		Game.ToTitle(keepSave: true, serverUrl: server.Url);
		string common = " user=" + PPLoginMemberInfo.GetPPMemberId() + " version=1.4.0 language=English finalStage=0";
		Assert.True(Game.Logged("AppsFlyer: Login coin=120 star=0 time="));
		Assert.True(Game.Logged(common));

		Game.Run("tap tapToStart", "wait 1");
		Assert.True(Game.Logged("AppsFlyer: StageSelect level=0 star=0 coin=120 currentHunterId=0 hunterClear=0 allItem=1-0,2-2,3-0,4-0 time="));

		// Stage play: sent when the stage starts, with its count and stage number
		Game.Run("tap recipe1", "wait 1", "tap normalPlayButton", "wait 1");
		Assert.True(Game.Loaded("GamePlay"));
		lock (Game.Log) { Assert.Contains(Game.Log, line => Regex.IsMatch(line, @"^GA: event PlayNumber Stage_PlayNumber\d{3} STAGE001 1$")); }
	}
}
