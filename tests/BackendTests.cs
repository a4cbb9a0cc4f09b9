using System.Net;
using System.Net.Sockets;
using xbox360MediaInterface;
using Xunit;

/// <summary>
/// Runs the library against the stand-in server (stubs/StandIn.cs) on a free loopback port. The tests sit in one
/// class so that they run one after another: they share the address settings and read the console.
/// </summary>
public class BackendTests
{
	static readonly string site = "http://127.0.0.1:" + FreePort() + "/";
	static readonly HttpListener standIn = Stubs.StandIn.Start(site);

	public BackendTests()
	{
		PointAt(site);
	}

	static void PointAt(string address)
	{
		GiantBomb.Api.GiantBombRestClient.BaseUrl = TheGamesDBAPI.GamesDB.BaseUrl = FreeStyleParser.gamesDbUrl = address + "api/";
		FreeStyleParser.consoleUrl = address;
		xboxLive.profileUrl = address + "xml/profile/";
	}

	static int FreePort()
	{
		// Port 0 lets the system choose a free port, and stopping the listener releases that port
		// so the caller can bind to it.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static string Printed(Action call)
	{
		// Console.Out is process-wide, so the old writer is restored in finally, even when the
		// call throws.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { call(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	[Fact]
	public void GiantBombGameById()
	{
		gameData g = giantBomb.getGamesByID(1);
		Assert.Equal(("gb1", "Halo 3", "Microsoft Xbox 360", "Bungie", "Microsoft Game Studios"), (g.thegamedbid, g.title, g.platform, g.developer, g.publisher));
		Assert.Equal(site + "uploads/scale_large/boxart/original/front/1-1.jpg", g.coverURL);
		Assert.Equal(site + "uploads/scale_avatar/boxart/original/front/1-1.jpg", g.thumbnailURL);
		Assert.Equal(new DateTime(2007, 9, 25), g.releaseDate);
		Assert.StartsWith("Master Chief returns", g.description);
		// The rating list's text is cut from "ESRB:" to the next quote.
		Assert.Equal("ESRB: M", g.esrb);
	}

	[Fact]
	public void GiantBombSearchAsksForOriginalCovers()
	{
		List<gameData> games = giantBomb.getGamesByCriteria("halo", null, null);
		Assert.Equal(new[] { "Halo 3", "Halo 3: ODST" }, games.Select(g => g.title));
		Assert.Equal(site + "uploads/original/boxart/original/front/2-1.jpg", games[1].coverURL);
	}

	[Fact]
	public void GiantBombSearchKeepsOnlyTheReleaseDate()
	{
		// Of the two Halo hits, only Halo 3: ODST has the release date 2009-09-22.
		Assert.Equal("gb2", giantBomb.getGamesByCriteria("halo", null, new DateTime(2009, 9, 22)).Single().thegamedbid);
		// A game without a date fails every date.
		Assert.Single(giantBomb.getGamesByCriteria("bolts", null, null));
		Assert.Empty(giantBomb.getGamesByCriteria("bolts", null, new DateTime(2008, 11, 11)));
	}

	[Fact]
	public void GiantBombAlternatePostersAreTiny()
	{
		List<string> posters = giantBomb.getAlternatePosters(2);
		Assert.Equal(4, posters.Count);
		Assert.All(posters, p => Assert.StartsWith(site + "uploads/scale_tiny/", p));
		Assert.Contains(site + "uploads/scale_tiny/fanart/original/2-1.jpg", posters);
	}

	[Fact]
	public void GamesDbGameById()
	{
		gameData g = giantBomb.getGamesDBByID(1);
		string banners = "http://legacy.thegamesdb.net/banners/";
		Assert.Equal(("gdb1", "Halo 3", "Microsoft Xbox 360", "Bungie", "Microsoft Game Studios", "M - Mature", "halo3trailer"), (g.thegamedbid, g.title, g.platform, g.developer, g.publisher, g.esrb, g.trailer));
		Assert.Equal(banners + "boxart/original/front/1-1.jpg", g.coverURL);
		Assert.Equal(g.coverURL, g.thumbnailURL);
		// The game has both: the screenshot wins over the fanart.
		Assert.Equal(banners + "screenshots/1-1.jpg", g.fanartURL);
		Assert.Equal(banners + "clearlogo/1.png", g.clearartURL);
		Assert.Equal(new DateTime(2007, 9, 25), g.releaseDate);
		Assert.StartsWith("Master Chief returns", g.description);
	}

	[Fact]
	public void GamesDbFanartStandsInForMissingScreenshots()
	{
		Assert.Equal("http://legacy.thegamesdb.net/banners/fanart/original/2-1.jpg", giantBomb.getGamesDBByID(2).fanartURL);
	}

	[Fact]
	public void GamesDbSearchFetchesDetailsOfEveryHit()
	{
		List<gameData> games = giantBomb.getGamesDBByCriteria(" halo 3 ", null);
		Assert.Equal(new[] { "gdb1", "gdb2" }, games.Select(g => g.thegamedbid));
		Assert.Equal("http://legacy.thegamesdb.net/banners/boxart/thumb/original/front/2-1.jpg", games[1].thumbnailURL);
		Assert.Equal(new DateTime(2009, 9, 22), games[1].releaseDate);
	}

	[Fact]
	public void UnreachableServiceThrowsOrGivesNothing()
	{
		PointAt("http://127.0.0.1:" + FreePort() + "/");
		Assert.ThrowsAny<Exception>(() => giantBomb.getGamesByID(1));
		Assert.Empty(giantBomb.getAlternatePosters(1));
		Assert.ThrowsAny<Exception>(() => FreeStyleParser.getInfo());
	}

	[Fact]
	public void XmlSearchByCriteria()
	{
		List<gameData> games = FreeStyleParser.getGamesByCriteria("halo 3", null, null);
		Assert.Equal(new[] { ("gdb1", "Halo 3"), ("gdb2", "Halo 3: ODST") }, games.Select(g => (g.thegamedbid, g.title)));
		Assert.Equal(("Microsoft Xbox 360", new DateTime(2009, 9, 22)), (games[1].platform, games[1].releaseDate));
	}

	[Fact]
	public void XmlSearchFilters()
	{
		Assert.Equal(2, FreeStyleParser.getGamesByCriteria("halo 3", "Microsoft Xbox 360", null).Count);
		Assert.Empty(FreeStyleParser.getGamesByCriteria("halo 3", "microsoft xbox 360", null));
		Assert.Equal("Halo 3", FreeStyleParser.getGamesByCriteria("halo 3", "", new DateTime(2007, 9, 25)).Single().title);
		Assert.Empty(FreeStyleParser.getGamesByCriteria(null, null, null));
	}

	[Fact]
	public void XmlGameById()
	{
		gameData g = FreeStyleParser.getGameDataByID(1);
		Assert.Equal(("gdb1", "Halo 3", "Microsoft Xbox 360", "Bungie", "Microsoft Game Studios", "M - Mature", "halo3trailer", 9.1), (g.thegamedbid, g.title, g.platform, g.developer, g.publisher, g.esrb, g.trailer, g.rating));
		Assert.Equal(site + "banners/boxart/original/front/1-1.jpg", g.coverURL);
		Assert.Equal(site + "banners/graphical/1-g1.jpg", g.bannerURL);
		Assert.Equal(site + "banners/fanart/original/1-1.jpg", g.fanartURL);
	}

	[Fact]
	public void LiveStatusNamesTheGameInIt()
	{
		// Both "Halo 3" and "Halo 3: ODST" are hits; the status names the first.
		Assert.Equal("playing Halo 3" + Environment.NewLine, Printed(() => xboxLive.getLiveData("Chief117")));
		Assert.Empty(Printed(() => xboxLive.getLiveData("SleepySpartan")));
	}

	[Fact]
	public void ConsoleInfo()
	{
		gameData g = FreeStyleParser.getInfo();
		Assert.Equal(("4D5307E6", "Halo 3"), (g.titleid, g.title));
	}

	[Fact]
	public void ConsoleInfoFromHtml()
	{
		// The div named other and the span without data-name are missing from the expected lines,
		// so only the known names are printed, in document order.
		string html = "<html><body><div data-name=\"liveinfo.fulltitle\">Halo 3</div><div data-name=\"liveinfo.images.boxart.large\">box.jpg</div><div data-name=\"other\">x</div>"
			+ "<span data-name=\"gameinfo.titleid\">4D5307E6</span><span data-name=\"gameinfo.resolution.width\">1280</span><span data-name=\"gameinfo.resolution.height\">720</span><span>y</span></body></html>";
		// RemoveEmptyEntries drops the empty piece that follows the last line break.
		string[] lines = Printed(() => FreeStyleParser.getInfoHTML(html)).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(new[] { "Title: Halo 3", "Image: box.jpg", "TitleID: 4D5307E6", "width: 1280", "height: 720" }, lines);
	}
}
