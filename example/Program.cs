// The library's example: runs one public call against the stand-in (dotnet run --project stubs) and prints its result.
// Usage: dotnet run --project example -- <job> <args>; a date is written yyyy-MM-dd.
using Newtonsoft.Json;
using xbox360MediaInterface;

string site = "http://127.0.0.1:9999/";
GiantBomb.Api.GiantBombRestClient.BaseUrl = TheGamesDBAPI.GamesDB.BaseUrl = FreeStyleParser.gamesDbUrl = site + "api/";
FreeStyleParser.consoleUrl = site;
xboxLive.profileUrl = site + "xml/profile/";

if (args.Length > 1 && args[0] == "FreeStyleParser.getInfoHTML")
{
	FreeStyleParser.getInfoHTML(File.ReadAllText(args[1]));
	return;
}
string Arg(int i) => args.Length > i ? args[i] : null;
DateTime? Date(int i) => Arg(i) == null ? null : DateTime.Parse(Arg(i));
object result = Arg(0) switch
{
	"giantBomb.getGamesByID" => giantBomb.getGamesByID(int.Parse(args[1])),
	"giantBomb.getGamesByCriteria" => giantBomb.getGamesByCriteria(args[1], Arg(2), Date(3)),
	"giantBomb.getAlternatePosters" => giantBomb.getAlternatePosters(int.Parse(args[1])),
	"giantBomb.getGamesDBByID" => giantBomb.getGamesDBByID(int.Parse(args[1])),
	"giantBomb.getGamesDBByCriteria" => giantBomb.getGamesDBByCriteria(args[1], Arg(2)),
	"FreeStyleParser.getGamesByCriteria" => FreeStyleParser.getGamesByCriteria(args[1], Arg(2), Date(3)),
	"FreeStyleParser.getGameDataByID" => FreeStyleParser.getGameDataByID(int.Parse(args[1])),
	"FreeStyleParser.getInfo" => FreeStyleParser.getInfo(),
	"xboxLive.getLiveData" => xboxLive.getLiveData(args[1]),
	_ => "Unknown job; see README.md"
};
Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
