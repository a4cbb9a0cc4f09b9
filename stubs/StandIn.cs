// Stand-in web server for the services the library calls, none of which can be reached here: TheGamesDB's legacy
// XML API, Giant Bomb's JSON API, the Xbox Live profile XML and the console's FreeStyle Dash web server (a plain
// stand-in for the device). Every reply is computed from the request and the data in games.xml.
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
	public static class StandIn
	{
		static readonly XElement data = XElement.Load(Path.Combine(AppContext.BaseDirectory, "games.xml"));

		static void Main(string[] args)
		{
			Start(args.Length > 0 ? args[0] : "http://127.0.0.1:9999/");
			Console.WriteLine("Stand-in listening; Ctrl+C stops it.");
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Listens on the prefix (e.g. http://127.0.0.1:9999/) and answers on a background thread.
		/// </summary>
		public static HttpListener Start(string prefix)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					try { Answer(listener.GetContext()); }
					catch { }
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		static void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath, reply = null;
			string self = context.Request.Url.GetLeftPart(UriPartial.Authority) + "/";
			var query = context.Request.QueryString;
			try
			{
				if (path.EndsWith("/GetGamesList.php"))
				{
					string platform = query["platform"];
					var hits = Named(query["name"]).Where(g => string.IsNullOrEmpty(platform) || (string)g.Element("Platform") == platform);
					reply = new XElement("Data", hits.Select(g => new XElement("Game", g.Element("id"), g.Element("GameTitle"), g.Element("ReleaseDate"), g.Element("Platform")))).ToString();
				}
				else if (path.EndsWith("/GetGame.php"))
					reply = new XElement("Data", new XElement("baseImgUrl", self + "banners/"), data.Elements("Game").Where(g => (string)g.Element("id") == query["id"])).ToString();
				else if (path.Contains("/game/3030-"))
				{
					XElement game = data.Elements("Game").FirstOrDefault(g => path.EndsWith("/game/3030-" + (string)g.Element("id") + "/"));
					reply = GiantBombReply(game == null ? new JArray() : GiantBombGame(game, self));
				}
				else if (path.EndsWith("/search/"))
					reply = GiantBombReply(new JArray(Named(query["query"]).Select(g => GiantBombGame(g, self))));
				else if (path.StartsWith("/xml/profile/"))
				{
					XElement profile = data.Elements("Profile").FirstOrDefault(p => "/xml/profile/" + (string)p.Attribute("gamertag") == path);
					if (profile != null)
						reply = new XElement("Data", new XElement("Player", new XElement("Status", profile.Element("Online_Status")))).ToString();
				}
				else if (data.Element("Console").Elements().FirstOrDefault(e => "/" + e.Name == path) is XElement state)
					reply = JsonConvert.SerializeXNode(state, Formatting.None, true);
				context.Response.StatusCode = reply == null ? 404 : 200;
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				reply = ex.Message;
			}
			byte[] body = Encoding.UTF8.GetBytes(reply ?? "Not found");
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		/// <summary>
		/// Games whose title contains the trimmed text, case-insensitive.
		/// </summary>
		static IEnumerable<XElement> Named(string text)
		{
			return data.Elements("Game").Where(g => ((string)g.Element("GameTitle")).Contains((text ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
		}

		static string GiantBombReply(JToken results)
		{
			bool found = results.HasValues;
			return new JObject { ["error"] = found ? "OK" : "Object Not Found", ["status_code"] = found ? 1 : 101, ["results"] = results }.ToString(Formatting.None);
		}

		/// <summary>
		/// The game as Giant Bomb describes it: image URLs carry a size segment, the date is "yyyy-MM-dd HH:mm:ss" and
		/// the ESRB rating is named like "ESRB: M".
		/// </summary>
		static JObject GiantBombGame(XElement g, string self)
		{
			XElement images = g.Element("Images"), date = g.Element("ReleaseDate"), esrb = g.Element("ESRB");
			string cover = (string)images.Element("boxart");
			Func<string, JObject> company = name => new JObject { ["name"] = (string)g.Element(name) };
			return new JObject
			{
				["id"] = (int)g.Element("id"),
				["name"] = (string)g.Element("GameTitle"),
				["deck"] = (string)g.Element("Overview"),
				["image"] = new JObject { ["super_url"] = self + "uploads/scale_large/" + cover, ["thumb_url"] = self + "uploads/scale_avatar/" + cover },
				["images"] = new JArray(images.Descendants().Where(i => !i.HasElements).Select(i => new JObject { ["super_url"] = self + "uploads/scale_large/" + i.Value })),
				["platforms"] = new JArray(company("Platform")),
				["developers"] = new JArray(company("Developer")),
				["publishers"] = new JArray(company("Publisher")),
				["original_release_date"] = date == null ? null : DateTime.ParseExact(date.Value, "MM/dd/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss"),
				["original_game_rating"] = esrb == null ? null : new JArray(new JObject { ["name"] = "ESRB: " + esrb.Value.Split(' ')[0] })
			};
		}
	}
}
