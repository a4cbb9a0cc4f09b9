// Stand-in for the TheGamesDBAPI client package, which no registry here serves: only the members src/ calls.
// It does the real work: it reads TheGamesDB's legacy XML API at BaseUrl.
using System.Xml.Linq;

namespace TheGamesDBAPI
{
	public static class GamesDB
	{
		public static string BaseUrl = "http://legacy.thegamesdb.net/api/";

		/// <summary>
		/// An unknown id answers with no Game element, which gives null.
		/// </summary>
		public static Game GetGame(int id)
		{
			XElement g = XElement.Load(BaseUrl + "GetGame.php?id=" + id).Element("Game");
			if (g == null)
				return null;
			XElement images = g.Element("Images") ?? new XElement("Images");
			XElement front = images.Elements("boxart").FirstOrDefault(b => (string)b.Attribute("side") == "front");
			XElement logo = images.Element("clearlogo");
			return new Game
			{
				ID = (int)g.Element("id"),
				Title = (string)g.Element("GameTitle"),
				Platform = (string)g.Element("Platform"),
				ReleaseDate = (string)g.Element("ReleaseDate"),
				Overview = (string)g.Element("Overview"),
				ESRB = (string)g.Element("ESRB"),
				Developer = (string)g.Element("Developer"),
				Publisher = (string)g.Element("Publisher"),
				YouTube = (string)g.Element("Youtube"),
				Images = new GameImages
				{
					BoxartFront = front == null ? null : new Image { Path = front.Value, Thumb = (string)front.Attribute("thumb") },
					Screenshots = Originals(images.Elements("screenshot")),
					Fanart = Originals(images.Elements("fanart")),
					ClearLogo = logo == null ? null : new Image { Path = logo.Value }
				}
			};
		}

		public static GameSearchResult[] GetGamesLegacy(string name, string platform, string genre)
		{
			string url = BaseUrl + "GetGamesList.php?name=" + Uri.EscapeDataString(name) + "&platform=" + Uri.EscapeDataString(platform) + "&genre=" + Uri.EscapeDataString(genre);
			return XElement.Load(url).Elements("Game").Select(g => new GameSearchResult { ID = (int)g.Element("id") }).ToArray();
		}

		static List<Image> Originals(IEnumerable<XElement> images)
		{
			return images.Select(i => new Image { Path = (string)i.Element("original") }).ToList();
		}
	}

	public class Game
	{
		public int ID;
		public string Title, Platform, ReleaseDate, Overview, ESRB, Developer, Publisher, YouTube;
		public GameImages Images;
	}

	public class GameImages
	{
		public Image BoxartFront, ClearLogo;
		public List<Image> Screenshots, Fanart;
	}

	public class Image
	{
		public string Path, Thumb;
	}

	public class GameSearchResult
	{
		public int ID;
	}
}
