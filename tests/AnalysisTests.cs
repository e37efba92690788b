// The slide analysis, run from the host's scenes against the replacement server started in each test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class AnalysisTests : IDisposable
{
	const string Control1 = "52d2000000000000control1", Subject1 = "52d2000000000000000000b1", Subject2 = "52d2000000000000000000b2";
	/// <summary>
	/// One state folder per test instance, handed to every server this test starts, so a restarted
	/// server works from the same state.
	/// </summary>
	readonly string state = Temp();
	ReplacementServer server;

	public AnalysisTests() { StartServer(null); }

	public void Dispose()
	{
		// Engine and the config flags are static and outlive the test, so every setting a test may
		// change is put back here for the next one.
		server.Stop();
		// Null sends requests to their own addresses again.
		Engine.BaseUrl = null;
		Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		ConfigParams.useControlSlides = true;
		ConfigParams.giveRewardsForRepeatAnalyses = false;
		ZooManager.controlSlideAnswers = new string[5];
	}

	void StartServer(string data)
	{
		// Port 0 makes the system pick a free loopback port; the probe is stopped so the server
		// can bind that port itself.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = ReplacementServer.Start(port, data, state);
		Engine.BaseUrl = server.BaseUrl;
	}

	/// <summary>Restarts the server on a copy of its data folder with text replaced in one file (deleted when to is null).</summary>
	void ServeChangedData(string file, string from, string to)
	{
		server.Stop();
		string data = Temp();
		// The default data is copied with its folder layout, so the change never touches the
		// shared files.
		foreach (string f in Directory.GetFiles(ReplacementServer.DefaultData, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(data, Path.GetRelativePath(ReplacementServer.DefaultData, f));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(f, copy);
		}
		string changed = Path.Combine(data, file);
		if (to == null) File.Delete(changed);
		else File.WriteAllText(changed, File.ReadAllText(changed).Replace(from, to));
		StartServer(data);
	}

	/// <summary>
	/// A fresh folder per call, so tests never share files.
	/// </summary>
	static string Temp() { return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")); }

	/// <summary>Starts the game, lets the slide supply run, then enters the analysis (its intro already seen).</summary>
	static void EnterAnalysis(float supply)
	{
		Play.Boot();
		Play.Do("wait " + supply);
		// With the intro marked seen, the analysis scene loads directly, which the assertion below
		// checks.
		GameManager.instance.SetAnalysisIntroShown(true);
		GameManager.instance.GoToAnalysisScene(false);
		Play.Do("wait 4");
		Assert.Equal("Analysis", Application.loadedLevelName);
	}

	static void Answer(params int[] answers)
	{
		foreach (int a in answers)
		{
			Play.Do("press AnalysisUI RecordAnswer " + a);
			// While a dataset is new its help opens over every question.
			if (UI.panelHelp.IsVisible) Play.Do("press AnalysisUI CloseHelp");
		}
	}

	static AnalysisUI UI { get { return AnalysisUI.instance; } }

	[Fact]
	public void SlideSupplySignsUpPicksTheDatasetFillsTheCacheAndKeepsItAfterARestart()
	{
		Play.Boot();
		Play.Do("wait 30");
		GameManager gm = GameManager.instance;
		Assert.NotEqual("", gm.GetZooniverseAPIKey());
		// stain_c has the lowest priority but is inactive, stain_b's group is inactive, stain_d has no group.
		Assert.Equal("52d1000000000000000000a1", gm.GetZooniverseLastGroupID());
		// Three control slides come before the first subject while control slides are on.
		Assert.Equal(new[] { Control1, "52d2000000000000control2", "52d2000000000000control3", Subject1 }, gm.GetZooniverseSlideIDs().Split(',').Take(4));
		Assert.True(File.Exists(Path.Combine(Engine.DataPath, "3.jpg")));
		Assert.True(File.Exists(Path.Combine(Engine.DataPath, "ans_weak.png")));

		// The data folder is kept and the game booted offline on it, so the slots can only come
		// from the cache written above.
		string data = Engine.DataPath;
		Engine.Reachability = NetworkReachability.NotReachable;
		Play.Boot(null, data);
		Assert.True(ZooManager.instance.HasCleanBufferSlotForAnalysis());
		Assert.Equal(Control1, ZooManager.instance.GetSlideIDAtIndex(0));
	}

	[Fact]
	public void AFailedSignUpIsTriedAgainOnceTheServerAnswers()
	{
		// Stopped before boot so the first sign-up gets no answer.
		server.Stop();
		Play.Boot();
		Play.Do("wait 3");
		// A new server on another port; the game must retry against it.
		StartServer(null);
		Play.Do("wait 3");
		Assert.NotEqual("", GameManager.instance.GetZooniverseAPIKey());
	}

	[Theory]
	[InlineData("stain_a/stain_a.json", null, null)]
	[InlineData("stain_a/images/help_cancer.png", null, null)]
	[InlineData("groups.json", "52d1000000000000000000a1", "52d1000000000000000000a9")]	// no active dataset has an active group
	public void DatasetSupportThatFailsIsFetchedAgainOnceTheServerServesIt(string file, string from, string to)
	{
		// The first six seconds see the broken file; the intact data is served after that.
		ServeChangedData(file, from, to);
		Play.Boot();
		Play.Do("wait 6");
		server.Stop();
		StartServer(null);
		Play.Do("wait 10");
		Assert.True(ZooManager.instance.IsJSONGood() && GameManager.instance.awsSupportContentDownloadedForCurrentDataset);
		Assert.True(ZooManager.instance.HasCleanBufferSlotForAnalysis());
	}

	[Fact]
	public void FirstVisitShowsTheTutorialWhichEndsInTheAnalysis()
	{
		Play.Boot();
		GameManager.instance.GoToAnalysisScene(true);
		Play.Do("wait 1");
		Assert.Equal("Analysis_Tutorial", Application.loadedLevelName);
		for (int i = 0; i < 4; i++) Play.Do("press AnalysisTutorial DoNext");
		Assert.Contains("Loading", Play.Do("show"));
		Play.Do("wait 2");
		Assert.Equal("Analysis", Application.loadedLevelName);
		Assert.True(GameManager.instance.GetAnalysisIntroShown());
	}

	[Fact]
	public void AnalysingASlidePostsTheClassificationAndThanks()
	{
		// Without control slides the first slide shown is Subject1.
		ConfigParams.useControlSlides = false;
		EnterAnalysis(10);
		// Four earlier analyses make this one the fifth, as the count label and the event check
		// expect.
		GameManager.instance.slidesAnalysed = 4;
		int before = server.Classifications.Count;
		Assert.True(UI.panelHelp.IsVisible);	// a new dataset opens the help first
		Play.Do("press AnalysisUI CloseHelp");
		Assert.Equal("Is there any tissue in this sample?", UI.lblQuestionText.Text);
		Assert.True(UI.panel2Buckets.IsVisible);
		Assert.Equal("No", UI.panel2BucketButtons[1].Text);
		Play.Do("press AnalysisUI RecordAnswer 1");
		Play.Do("press AnalysisUI GoBackOneScreen");	// closes the help opened over the next question
		Assert.True(UI.panel4Buckets.IsVisible && UI.panelMain.IsVisible && UI.dfs_woodenBackground.IsVisible);
		Play.Do("press AnalysisUI ShowZoomedSlide");
		Assert.True(UI.panelZoomSlide.IsVisible && !UI.panelMain.IsVisible);
		Play.Do("press AnalysisUI HideZoomedSlide");
		Play.Do("press AnalysisUI OpenHelp");
		Assert.Equal("Cancer cells are larger and more crowded than the cells around them.", UI.helpInfoText.Text);
		Play.Do("press AnalysisUI CloseHelp");
		Play.Do("press AnalysisUI GoBackOneScreen");
		Play.Do("press AnalysisUI CloseHelp");
		Assert.True(UI.panel2Buckets.IsVisible);
		Answer(1, 3);
		Assert.True(UI.panelAnswersStaining.IsVisible);
		Answer(4);
		Assert.True(UI.panelAnswersWeakModStrong.IsVisible);
		Answer(1);

		JsonAssert(server.Classifications.Last(), Subject1, "1", "3", "4", "1", "0");
		Assert.Equal(before + 1, server.Classifications.Count);
		Assert.True(UI.panelThanks.IsVisible);
		Assert.Equal("5", UI.lblClassificationCount.Text);
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement_Cheers", 0));
		Assert.Contains(server.Events, e => (string)e["_n"] == "Slide Analysed" && (string)e["Number of slides Analysed"] == "5");

		Play.Do("press AnalysisUI AnalyseAnother");
		Play.Do("wait 1");
		Assert.True(UI.panelMain.IsVisible && !UI.panelThanks.IsVisible);
		Assert.Equal(Subject2, ZooManager.instance.GetActiveSlideID());
		Assert.Empty(Engine.Errors);
		Play.Do("press AnalysisUI GotoWorld");
		Play.Do("wait 2");
		Assert.Equal("World", Application.loadedLevelName);
	}

	static void JsonAssert(System.Text.Json.Nodes.JsonObject c, string subject, params string[] answers)
	{
		Assert.Equal(subject, (string)c["subject_ids"][0]);
		for (int q = 0; q < answers.Length; q++) Assert.Equal(answers[q], (string)c["annotations"]["a-" + (q + 1)]);
	}

	[Fact]
	public void ControlSlideRefusesAWrongAnswerAndIsNeverPosted()
	{
		EnterAnalysis(20);
		int before = server.Classifications.Count;
		Play.Do("press AnalysisUI CloseHelp");
		Assert.Equal(Control1, ZooManager.instance.GetActiveSlideID());
		Answer(2);	// the community answered 1
		Assert.True(UI.dfl_tutorialWrongAnswerLabel.IsVisible);
		Assert.True(UI.panel2Buckets.IsVisible);
		Answer(1, 3, 2, 3);
		Assert.True(UI.panelThanks.IsVisible);
		Assert.Equal(1, GameManager.instance.numControlSlidesCompleted);
		Assert.Equal(before, server.Classifications.Count);

		string data = Engine.DataPath;
		// controlSlideAnswers is static; it is cleared so the reboot must read the answer from the
		// saved data.
		ZooManager.controlSlideAnswers = new string[5];
		Play.Boot(null, data);
		Assert.Equal(3, ZooManager.instance.GetAnswerForControlSlide(1, Control1));
	}

	[Fact]
	public void OfflineWithoutCachedSlidesShowsNoConnection()
	{
		Engine.Reachability = NetworkReachability.NotReachable;
		EnterAnalysis(1);
		Assert.True(UI.panelNoConnection.IsVisible);
	}

	[Fact]
	public void OfflineClassificationIsQueuedAndPostedWhenReachable()
	{
		ConfigParams.useControlSlides = false;
		EnterAnalysis(6);
		int before = server.Classifications.Count;
		Play.Do("press AnalysisUI CloseHelp");
		Engine.Reachability = NetworkReachability.NotReachable;
		Answer(1, 3, 1, 1);
		Assert.Equal(before, server.Classifications.Count);
		// Each queued entry ends with a comma.
		Assert.StartsWith(Subject1 + "-52d3000000000000000000c1-1-3-1-1-0,", GameManager.instance.GetZooOffLineBuffer());

		// The queue is sent once the slide cache is full again; a send that fails keeps the one entry.
		Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Up to 600 half-second waits, 300 simulated seconds, until no buffer slot needs a new
		// image.
		for (int i = 0; i < 600 && ZooManager.instance.GetFirstDirtyBufferSlotForNewImage() >= 0; i++) Play.Do("wait 0.5");
		// With the server down the send fails, and the entry must survive it.
		server.Stop();
		Play.Do("wait 5");
		Assert.Single(GameManager.instance.GetZooOffLineBuffer().Split(',', StringSplitOptions.RemoveEmptyEntries));
		StartServer(null);
		Play.Do("wait 5");
		Assert.Equal(before + 1, server.Classifications.Count);
		JsonAssert(server.Classifications.Last(), Subject1, "1", "3", "1", "1", "0");
		Assert.DoesNotContain(Subject1, GameManager.instance.GetZooOffLineBuffer());
	}

	[Fact]
	public void ProjectCompletedPanelLeadsToReversi()
	{
		ServeChangedData("startup.json", "\"projectCompleted\": false", "\"projectCompleted\": true");
		EnterAnalysis(6);
		Assert.True(UI.panelProjectCompleted.IsVisible);
		Play.Do("press AnalysisUI PlayReversi");
		Play.Do("wait 2");
		Assert.Equal("Reversi-NewUI", Application.loadedLevelName);
	}

	[Fact]
	public void OopsPanelWhenNoSlideCanBeFetchedGoesBackToTheWorld()
	{
		// Without datasets.json no slide can be fetched.
		ServeChangedData("datasets.json", null, null);
		EnterAnalysis(6);
		Assert.True(UI.panelError.IsVisible);
		// Set so the error button leads back to the World scene.
		GameManager.instance.DirectlyGoneIntoSlideAnalysisFromWorld = true;
		Play.Do("press AnalysisUI OnOooopsError");
		Play.Do("wait 2");
		Assert.Equal("World", Application.loadedLevelName);
	}

	[Fact]
	public void MatchingTheCommunityEarnsADropletInTheWorld()
	{
		ConfigParams.useControlSlides = false;
		EnterAnalysis(6);
		Play.Do("press AnalysisUI CloseHelp");
		Answer(1, 2, 4, 1);	// the seed classifications' most common answers
		Play.Do("wait 4");
		Assert.Equal("N-12410-AHC0000001,", GameManager.instance.GetzooniverseRecentSlides(0));
		int droplets = GameManager.instance.droplets.Sum();
		GameManager.instance.GoToWorldScene();
		Play.Do("wait 3");
		Assert.Equal(droplets + 1, GameManager.instance.droplets.Sum());
	}

	[Fact]
	public async System.Threading.Tasks.Task CommunityMatchCheckRemovesAMismatchAndWaitsForEnoughClassifications()
	{
		ConfigParams.useControlSlides = false;
		ConfigParams.giveRewardsForRepeatAnalyses = true;
		EnterAnalysis(10);
		Play.Do("press AnalysisUI CloseHelp");
		Answer(2);	// no tissue: the community saw some
		Play.Do("press AnalysisUI AnalyseAnother");
		Play.Do("wait 1");
		Answer(1, 3, 3, 1);	// the second slide has two seed classifications
		Play.Do("wait 8");
		Assert.Equal("C-13310-AHC0000002,", GameManager.instance.GetzooniverseRecentSlides(0));

		HttpClient http = new HttpClient();
		// Two more classifications with the player's answers for Subject2, posted straight to the
		// server, reach the count the check waits for.
		for (int i = 0; i < 2; i++)
			await http.PostAsync(server.BaseUrl + "/projects/hard_cell/workflows/w/classifications", new FormUrlEncodedContent(new Dictionary<string, string>
			{
				["classification[subject_ids][]"] = Subject2, ["classification[annotations][0][a-1]"] = "1", ["classification[annotations][1][a-2]"] = "3",
				["classification[annotations][2][a-3]"] = "3", ["classification[annotations][3][a-4]"] = "1", ["classification[annotations][4][a-5]"] = "0"
			}));
		Play.Do("wait 4");
		Assert.Equal("N-13310-AHC0000002,", GameManager.instance.GetzooniverseRecentSlides(0));
	}

	[Fact]
	public void InfoPageOpensFromTheAnalysisAndItsExitReturnsToReversi()
	{
		EnterAnalysis(2);
		Play.Do("press AnalysisUI GoToInfoScene");
		Assert.Equal("AnalysisInfoPage", Application.loadedLevelName);
		Assert.Contains(server.Events, e => (string)e["_n"] == "Analysis session completed");
		Play.Do("press ExitAnalysisInfoScene ExitScene");
		Play.Do("wait 2");
		Assert.Equal("Reversi-NewUI", Application.loadedLevelName);
	}

	[Fact]
	public void AnalyticsEventsReachTheServerWithThePlayersIdentity()
	{
		Play.Boot();
		Play.Do("wait 2");
		// An active tile and a successful Reversi return make entering the world report the level
		// complete.
		GameManager.instance.activeTile = new[] { 2, 2 };
		GameManager.instance.ReversiReturnSuccessfully = 1;
		GameManager.instance.GoToWorldScene();
		Play.Do("wait 2");
		// Pausing the app is expected to send the Closed event.
		Engine.Broadcast("OnApplicationPause", true);
		Play.Do("wait 1");
		List<System.Text.Json.Nodes.JsonObject> events = server.Events;
		foreach (string name in new[] { "Played for first time", "Opened game", "Reversi level complete", "Closed" })
			Assert.Contains(events, e => (string)e["action"] == "e" && (string)e["_n"] == name);
		// Every event carries the same player id.
		Assert.Single(events.Select(e => (string)e["_p"]).Distinct());
		Assert.StartsWith("Random_ID_", (string)events[0]["_p"]);
	}
}
