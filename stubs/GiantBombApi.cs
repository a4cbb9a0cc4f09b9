// Stand-in for the GiantBomb.Api client package, which no registry here serves: only the members src/ calls.
// It does the real work: an HTTP GET to the Giant Bomb API at BaseUrl, the JSON reply read with Newtonsoft.Json.
using GiantBomb.Api.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GiantBomb.Api
{
	public class GiantBombRestClient
	{
		public static string BaseUrl = "https://www.giantbomb.com/api/";
		static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() } });
		readonly string apiKey;

		public GiantBombRestClient(string apiKey)
		{
			this.apiKey = apiKey;
		}

		/// <summary>
		/// An unknown id answers with an empty results list, which gives null.
		/// </summary>
		public Game GetGame(int id)
		{
			return Get("game/3030-" + id + "/?") is JObject game ? game.ToObject<Game>(json) : null;
		}

		public List<Game> SearchForGames(string query, int page, int pageSize)
		{
			return Get("search/?resources=game&query=" + Uri.EscapeDataString(query) + "&page=" + page + "&limit=" + pageSize + "&").ToObject<List<Game>>(json);
		}

		JToken Get(string path)
		{
			using HttpClient http = new HttpClient();
			return JObject.Parse(http.GetStringAsync(BaseUrl + path + "api_key=" + apiKey + "&format=json").Result)["results"];
		}
	}
}

namespace GiantBomb.Api.Model
{
	public class Game
	{
		public int Id;
		public string Name, Deck;
		public Image Image;
		public List<Image> Images;
		public List<Platform> Platforms;
		public List<Company> Developers, Publishers;
		public DateTime? OriginalReleaseDate;
		/// <summary>
		/// The reply's rating list as JSON text, e.g. [{"name":"ESRB: M"}].
		/// </summary>
		[JsonIgnore]
		public string OriginalGameRating;

		[JsonProperty("original_game_rating")]
		JToken OriginalGameRatingList
		{
			set { OriginalGameRating = value.Type == JTokenType.Null ? null : value.ToString(Formatting.None); }
		}
	}

	public class Image
	{
		public string SuperUrl, ThumbUrl;
	}

	public class Platform
	{
		public string Name;
	}

	public class Company
	{
		public string Name;
	}
}
