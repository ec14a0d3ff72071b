using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Game services, sharing, push, player id and stats reports, offers and DLC,
// the rating prompt. Where a test reads the reports, they go to a stats server on this machine.
public class ServicesTests : GameTest, IDisposable
{
	public ServicesTests()
	{
		PlayerIdentifier.m_iMyIdentifier = 0;
		// Rating managers of earlier tests were dropped without OnDestroy: unhook them.
		foreach (FieldInfo f in typeof(RateMeListener).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			f.SetValue(null, null);
	}

	void IDisposable.Dispose()
	{
		PlayerIdentifier.m_iMyIdentifier = 0;
		StatTracker.GameOverReported = false;
		OfferManager.HOST = "http://cmd.example/";
		Utils.CurrentProperty = FigureInfo.UniverseType.DC;
		Dispose();
	}

	sealed class StatsServer : IDisposable
	{
		readonly HttpListener m_listener = new HttpListener();
		readonly List<string> m_requests = new List<string>();
		public readonly string Url;

		public StatsServer(string sId = "4242")
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			m_listener.Prefixes.Add(Url);
			m_listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext ctx = m_listener.GetContext();
						lock (m_requests) m_requests.Add(ctx.Request.RawUrl);
						// The id page answers sId, the in-game offer page an offer; the other pages answer nothing.
						string sBody = ctx.Request.RawUrl == "/PlayerIdGenerator.php" ? sId : ctx.Request.RawUrl.StartsWith("/RequestIngameOffer") ? "offer" : "";
						byte[] body = Encoding.UTF8.GetBytes(sBody);
						ctx.Response.OutputStream.Write(body, 0, body.Length);
						ctx.Response.Close();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		public string[] Sent(string sPage)
		{
			lock (m_requests) return m_requests.Where(r => r.StartsWith("/" + sPage)).ToArray();
		}

		// The inspector setting of both stats objects; their Start keeps them across scene loads.
		public void Serve()
		{
			PlayerIdentifier.StatDummy.HOST = Url;
			StatTracker.StatDummy.HOST = Url;
			EngineHost.RunFrame();
		}

		public void Dispose() { m_listener.Close(); }
	}

	static void FramesUntil(Func<bool> done)
	{
		for (int i = 0; i < 1000 && !done(); i++)
		{
			EngineHost.RunFrame();
			Thread.Sleep(5);
		}
	}

	// The Debug.Log output of a typed command, or of frames until sUntil is logged.
	static string Logged(string sCommand, string sUntil = null)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Program.Command(sCommand);
			if (sUntil != null)
				FramesUntil(() => log.ToString().Contains(sUntil));
		}
		finally { Console.SetOut(old); }
		return log.ToString();
	}

	// The boot scene's Init asks the stats server for a player id and keeps it; a report the
	// game sends later (the OBB downloader's answer, typed as its message to Init) carries it, and
	// the next start asks no more.
	[Fact]
	public void BootKeepsThePlayerIdTheServerGivesAndReportsCarryIt()
	{
		using (StatsServer server = new StatsServer())
		{
			server.Serve();
			Scenes.Boot();
			FramesUntil(() => PlayerPrefs.GetInt(PlayerIdentifier.PLAYER_ID) != 0);
			Assert.Equal(4242, PlayerPrefs.GetInt(PlayerIdentifier.PLAYER_ID));

			Program.Command("send Init DownloaderMessage STATE_FAILED_NETWORK");
			FramesUntil(() => server.Sent("ReportDownloadResult").Length > 0);
			Assert.Equal("/ReportDownloadResult.php?playerid=4242&result=STATE_FAILED_NETWORK_first_failure&universe=" + Utils.CurrentProperty,
				Assert.Single(server.Sent("ReportDownloadResult")));

			EngineHost.Reset();
			PlayerIdentifier.m_iMyIdentifier = 0;
			server.Serve();
			Scenes.Boot();
			Program.Command("frames 10");
			Assert.Single(server.Sent("PlayerIdGenerator"));
			Assert.Equal(4242, PlayerIdentifier.GetMyIdentifier());
		}
	}

	// With the stats host absent (its .example name), or answering no number, the start goes on
	// without an id and keeps none (a kept id would count a new install as an old player's).
	[Theory]
	[InlineData(null)]
	[InlineData("busy")]
	public void WithoutAnIdFromTheStatsServerNoneIsKept(string sAnswer)
	{
		using (StatsServer server = new StatsServer(sAnswer))
		{
			if (sAnswer != null)
				server.Serve();
			Scenes.Boot();
			if (sAnswer == null)
				Assert.Contains("StatTracker::LoadIdentifier error", Logged("frames 1", "LoadIdentifier error"));
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			FramesUntil(() => clock.ElapsedMilliseconds > 300);
			Assert.Equal(sAnswer == null ? 0 : 1, server.Sent("PlayerIdGenerator").Length);
			Assert.False(PlayerPrefs.HasKey(PlayerIdentifier.PLAYER_ID));
			Assert.Equal(0, PlayerIdentifier.GetMyIdentifier());
		}
	}

	// The report rules: one game-over report a match (a later end condition is dropped), spaces
	// become underscores and quotes leave the product id.
	[Fact]
	public void OneGameOverReportAMatchAndIdsGoOutWithoutSpacesOrQuotes()
	{
		using (StatsServer server = new StatsServer())
		{
			server.Serve();
			StatTracker.GameOverReported = false;
			StatTracker.ReportGameOver(StatTracker.GameEndCondition.WIN_QUIT);
			StatTracker.ReportGameOver(StatTracker.GameEndCondition.APP_SHUTDOWN);
			StatTracker.ReportSoftCurrencyPurchase("Hero's Pack", 1, StatTracker.SELECT_MAP);
			FramesUntil(() => server.Sent("Report").Length >= 2);
			Program.Command("frames 5");
			Assert.Contains("&result=WIN_QUIT&", Assert.Single(server.Sent("ReportGamePlayed")));
			Assert.StartsWith("/ReportSoftCurrencyPurchase.php?playerid=0&productid=Heros_Pack&quantity=1&store=9&",
				Assert.Single(server.Sent("ReportSoftCurrencyPurchase")));
		}
	}

	// After a won match (ArenaManager sets the recent win; the GameState lives on) the
	// MainMenu's InitMainMenu asks for a rating 3 s in. The player's answer is reported once, with
	// its prompt; a rating is kept for this version, so the next win asks no more.
	[Fact]
	public void AWinAsksForARatingInTheMenuOnceAndARatingEndsTheAsking()
	{
		using (StatsServer server = new StatsServer())
		{
			server.Serve();
			Scenes.Boot();
			FramesUntil(() => PlayerIdentifier.GetMyIdentifier() != 0);
			Assert.InRange(PlayerPrefs.GetInt("appRating.firstusetime") - RateMe.getUnixTime(), 604790, 604800);
			Object.DontDestroyOnLoad(Add<GameState>());
			new GameObject().AddComponent<AppRatingManager>().SetRecentWin(1);

			string sLog = Logged("load MainMenu", "AskToRateCurrentVersion complete");
			Assert.Contains("MainMenuChecks win condition", sLog);
			Assert.Contains("AskToRateCurrentVersion complete", sLog);
			Assert.Equal(0, PlayerPrefs.GetInt("appRating.recentwin"));

			Program.Command("send RateMeListener OnRateClicked");
			FramesUntil(() => server.Sent("ReportRatingEvent").Length > 0);
			Program.Command("frames 10");
			Assert.Equal("/ReportRatingEvent.php?playerid=4242&prompt=RECENT_WIN&choice=ACCEPT&universe=" + Utils.CurrentProperty,
				Assert.Single(server.Sent("ReportRatingEvent")));

			new GameObject().AddComponent<AppRatingManager>().SetRecentWin(1);
			sLog = Logged("load MainMenu", "MainMenuChecks win condition");
			Assert.Contains("already rated current version", sLog);
		}
	}

	// MainMenuChecks: the time prompt needs the first week over and ten starts, the reminder a day
	// since "remind me" (0 = none pending), the win prompt a recent win; a version already rated
	// is not asked. The time prompt moves its date years on, the reminder and win clear theirs.
	[Theory]
	[InlineData(10, -1, 0, 0, false, "time", true)]
	[InlineData(9, -1, 0, 0, false, null, false)]
	[InlineData(10, 100, 0, 0, false, null, false)]
	[InlineData(0, 0, -86401, 0, false, "reminder", true)]
	[InlineData(0, 0, -86000, 0, false, null, false)]
	[InlineData(0, 0, 0, 1, false, "win", true)]
	[InlineData(10, -1, 0, 1, true, "time", false)]
	public void MainMenuChecksAskByTimeReminderOrWin(int iUses, int iFirstUse, int iReminder, int iWin, bool bRated, string sCondition, bool bAsked)
	{
		int iNow = RateMe.getUnixTime();
		PlayerPrefs.SetInt("appRating.usecount", iUses);
		if (iFirstUse != 0)
			PlayerPrefs.SetInt("appRating.firstusetime", iNow + iFirstUse);
		if (iReminder != 0)
			PlayerPrefs.SetInt("appRating.remindertime", iNow + iReminder);
		PlayerPrefs.SetInt("appRating.recentwin", iWin);
		if (bRated)
			PlayerPrefs.SetString("appRating.version", "1.1");
		Add<GameState>();
		Add<AppRatingManager>("Rating");

		string sLog = Logged("send Rating MainMenuChecks");
		Assert.Equal(sCondition, new[] { "time", "reminder", "win" }.FirstOrDefault(c => sLog.Contains(c + " condition")));
		Assert.Equal(bAsked, sLog.Contains("AskToRateCurrentVersion complete"));
		if (sCondition == "time")
			Assert.True(PlayerPrefs.GetInt("appRating.firstusetime") > iNow + 300000000);
		if (sCondition == "reminder")
			Assert.Equal(0, PlayerPrefs.GetInt("appRating.remindertime"));
		Assert.Equal(sCondition == "win" ? 0 : iWin, PlayerPrefs.GetInt("appRating.recentwin"));
	}

	// The MainMenu's PushNotificationManager registers with GCM (never registered here)
	// and stays across scene loads; a registration id the device sends is recorded with the stats
	// server, and a push shows its title and text (keys in any case, defaults when missing).
	[Fact]
	public void PushManagerRegistersRecordsTheIdAndShowsPushesAcrossScenes()
	{
		using (StatsServer server = new StatsServer())
		{
			server.Serve();
			Scenes.Boot();
			Assert.Contains("GCM: no push service in this build; not registered", Logged("load MainMenu"));
			Program.Command("load property_check");
			Assert.NotNull(Object.FindObjectOfType(typeof(PushNotificationManager)));

			Program.Command("send GCMReceiver OnRegistered APA91bXyz");
			FramesUntil(() => server.Sent("RecordUserGcmIdentifier").Length > 0);
			Assert.StartsWith("/RecordUserGcmIdentifier.php?playerid=", Assert.Single(server.Sent("RecordUserGcmIdentifier")));
			Assert.EndsWith("&gcmid=APA91bXyz&platform=Android&appid=" + BundleInfo.Identifier(), server.Sent("RecordUserGcmIdentifier")[0]);

			string sNl = Environment.NewLine;
			Assert.Contains("New villains" + sNl + "Come back" + sNl,
				Logged("send GCMReceiver OnMessage {\"CONTENT_TITLE\":\"New villains\",\"content_text\":\"Come back\"}"));
			Assert.Contains("default titledefault body", Logged("send GCMReceiver OnMessage {}"));
			Assert.Contains("GcmManager Error: SERVICE_NOT_AVAILABLE", Logged("send GCMReceiver OnError SERVICE_NOT_AVAILABLE"));
		}
	}

	// A share from the main menu screen (as its prefab holds it) opens the options popup of
	// the scene's SharingManager; its Facebook button asks UniShare to sign in, which never
	// succeeds: the options close, and with no result popup of its own the manager hands the
	// failure to OnShareResponse, where the screen shows it. Nothing is reported as shared.
	[Fact]
	public void AShareThatCannotSignInEndsInTheScreensFailureMessage()
	{
		using (StatsServer server = new StatsServer())
		{
			server.Serve();
			Scenes.Boot();
			Program.Command("load MainMenu");
			Localizer.LoadStrings("copyright", "copyright");
			SharingManager sharing = (SharingManager)Object.FindObjectOfType(typeof(SharingManager));
			SharingPopup options = Add<SharingPopup>("SharingOptions");
			options.m_messageLabel = NGUITools.AddWidget<UILabel>(options.gameObject);
			sharing.m_sharingOptionsPopup = options.gameObject;
			MainMenuScreen screen = MenuScreen();
			Program.Command("frames 2");

			Program.Command("send MainMenuScreen FacebookShare");
			Assert.Same(screen.transform, GameObject.Find("SharingOptions(Clone)").transform.parent);
			Program.Command("send SharingOptions(Clone) ShareFacebook");
			Assert.Null(GameObject.Find("SharingOptions(Clone)"));
			Program.Command("frames 2");
			Assert.True(screen.m_shareResponsePopup.activeSelf);
			Assert.Equal("Unable to share. Please try again.", screen.m_shareResponseLabel.text);
			Program.Command("send MainMenuScreen CloseShareResponse");
			Assert.False(screen.m_shareResponsePopup.activeSelf);
			Program.Command("frames 10");
			Assert.Empty(server.Sent("ReportSocialShare"));
			Assert.Empty(server.Sent("RecordUserFacebookInfo"));
			Object.Destroy(screen.gameObject);
			Program.Command("frames 1");

			// After a reload, the next share is answered once, by the new scene's manager.
			int iAnswers = 0;
			SharingManager.ShareResponse counter = (bSuccess, platform) => iAnswers++;
			SharingManager.OnShareResponse += counter;
			try
			{
				Program.Command("load MainMenu");
				Program.Command("frames 2");
				SharingManager.FacebookShare("again");
				Program.Command("frames 2");
			}
			finally
			{
				SharingManager.OnShareResponse -= counter;
			}
			Assert.Equal(1, iAnswers);
		}
	}

	// The main menu screen as its prefab holds it.
	static MainMenuScreen MenuScreen()
	{
		MainMenuScreen screen = Add<MainMenuScreen>("MainMenuScreen");
		screen.m_copyrightLabel = NGUITools.AddWidget<UILabel>(screen.gameObject);
		screen.m_buttonsContainer = NGUITools.AddChild(screen.gameObject);
		screen.m_instructionPanel = NGUITools.AddChild(screen.gameObject);
		screen.m_appRedirectPopup = NGUITools.AddChild(screen.gameObject);
		screen.m_savedGamePopup = NGUITools.AddChild(screen.gameObject);
		screen.m_shareResponsePopup = NGUITools.AddChild(screen.gameObject);
		screen.m_shareResponseLabel = NGUITools.AddWidget<UILabel>(screen.m_shareResponsePopup);
		return screen;
	}

	// The share text follows the universe, and the e-mail choice opens a mail link with the
	// invitation title and that text.
	[Theory]
	[InlineData(FigureInfo.UniverseType.DC, "Share message (DC).")]
	[InlineData(FigureInfo.UniverseType.MARVEL, "Share message (MARVEL).")]
	[InlineData(FigureInfo.UniverseType.NONE, "Share message.")]
	public void TheShareTextFollowsTheUniverseAndMailCarriesIt(FigureInfo.UniverseType universe, string sText)
	{
		StoreInventory.Initialize();
		SharingManager sharing = Add<SharingManager>();
		SharingPopup options = Add<SharingPopup>("SharingOptions");
		sharing.m_sharingOptionsPopup = options.gameObject;
		EngineHost.RunFrame();
		Utils.CurrentProperty = universe;
		Assert.Equal("none", SharingManager.GetStringFromShareType(SharingManager.ShareType.NONE));

		SharingManager.OpenSharing(new GameObject("Screen"), SharingManager.GetStringFromShareType(SharingManager.ShareType.HIGH_SCORE));
		Assert.Contains("OpenURL: mailto://?subject=Come and play&body=" + sText, Logged("send SharingOptions(Clone) ShareEmail"));
	}

	// Nothing in the game calls the leaderboard (no button or code path reaches it); its own
	// entry points make the GooglePlay service object on first use, anew after a scene load. Sign-in
	// never succeeds, and posts and views do nothing.
	[Fact]
	public void TheLeaderboardMakesItsGooglePlayServiceAndNobodySignsIn()
	{
		Scenes.Boot();
		Program.Command("load MainMenu");
		Leaderboard.AuthenticatePlayer();
		Assert.NotNull(GameObject.Find("Leaderboard").GetComponent<GooglePlay>());
		Assert.False(Leaderboard.PlayerLoggedIn());
		Leaderboard.PostLeaderboardScore(Leaderboard.HighScoreBoard, 1200);
		new Leaderboard().ShowLeaderboard();

		Program.Command("load property_check");
		Assert.Null(GameObject.Find("Leaderboard"));
		Assert.False(Leaderboard.PlayerLoggedIn());
		Assert.NotNull(GameObject.Find("Leaderboard"));
		Assert.False(Add<GameCenter>().IsPlayerLoggedIn());
	}

	// OfferManager's two requests (no caller in the game) go to its host with the app id;
	// an answer that is not empty reaches OfferCallBack, also in a release build.
	[Fact]
	public void OfferRequestsCarryTheAppIdAndAReleaseBuildHearsTheAnswer()
	{
		using (StatsServer server = new StatsServer())
		{
			OfferManager.HOST = server.Url;
			string sHeard = null;
			OfferManager.CallBack heard = s => sHeard = s;
			OfferManager.OfferCallBack += heard;
			OfferManager.UpdateMysteryBox();
			OfferManager.RequestIngameOffer();
			FramesUntil(() => server.Sent("Request").Length == 2 && sHeard != null);
			OfferManager.OfferCallBack -= heard;
			Assert.Equal("/RequestDailyReward.php?app=" + BundleInfo.Identifier(), Assert.Single(server.Sent("RequestDailyReward")));
			Assert.Equal("/RequestIngameOffer.php?app=" + BundleInfo.Identifier(), Assert.Single(server.Sent("RequestIngameOffer")));
			Assert.Equal("offer", sHeard);
		}
	}

	// DLCScreen as its prefab holds it lays ten DLCItem rows in its grid; a row given a
	// bundle shows its name and "Click to Download", and "Ready" once the bundle's file is there.
	// Nothing in the game starts BundleDefinition.Download, whose address is a fixed outside
	// placeholder, so no download runs here.
	[Fact]
	public void DLCScreenRowsShowTheirBundlesState()
	{
		DLCItem prefab = Add<DLCItem>("DLCItem");
		prefab.m_nameLabel = NGUITools.AddWidget<UILabel>(prefab.gameObject);
		prefab.m_statusLabel = NGUITools.AddWidget<UILabel>(prefab.gameObject);
		prefab.m_progressBar = NGUITools.AddChild(prefab.gameObject).AddComponent<UISlider>();
		prefab.m_progressSprite = NGUITools.AddWidget<UISprite>(prefab.gameObject);
		DLCScreen screen = Add<DLCScreen>();
		screen.m_itemGrid = NGUITools.AddChild(screen.gameObject).AddComponent<UIGrid>();
		screen.m_itemGrid.arrangement = UIGrid.Arrangement.Vertical;
		screen.m_itemPrefab = prefab.gameObject;
		Program.Command("frames 2");
		DLCItem[] rows = screen.m_itemGrid.GetComponentsInChildren<DLCItem>();
		Assert.Equal(10, rows.Length);
		Assert.Equal(-85f * 9, rows[9].transform.localPosition.y);

		BundleDefinition bundle = new BundleDefinition("heroes.unity3d", "Hero Pack", 1024, BundleDefinition.BundleType.Unit);
		rows[0].Bundle = bundle;
		Program.Command("frames 1");
		Assert.Equal("Hero Pack", rows[0].m_nameLabel.text);
		Assert.Equal("Click to Download", rows[0].m_statusLabel.text);
		Assert.Equal(0f, bundle.DownloadProgress);

		string sFile = Path.Combine(BundleManager.GetDLCPath(), bundle.Id);
		File.WriteAllBytes(sFile, new byte[16]);
		bundle.BundleFile = new FileInfo(sFile);
		Program.Command("frames 1");
		Assert.Equal("Ready", rows[0].m_statusLabel.text);
		Assert.Equal(1f, rows[0].m_progressBar.sliderValue);
		Assert.Equal(Color.green, rows[0].m_progressSprite.color);
	}
}
