/*
 * Gathers game metadata from two HTTP sources: a console endpoint that answers with JSON lines,
 * and a game database XML API that can be searched by name or queried by numeric id. Each lookup
 * fills a gameData and swallows most failures, so callers get partly empty objects or empty lists
 * rather than exceptions. getInfoHTML only prints the values it finds in an HTML page and returns
 * nothing.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using HtmlAgilityPack;
using Newtonsoft.Json;

namespace xbox360MediaInterface
{
	public class FreeStyleParser
	{
		public static string consoleUrl = "http://192.168.0.175:9999/";
		public static string gamesDbUrl = "http://thegamesdb.net/api/";
		/// <summary>
		/// Parses the first line of two console responses as JSON objects. titleid comes from
		/// getGameInfo, and title from the fulltitle field of getLiveInfo. Any failure in that
		/// block leaves the fields unset. The three later downloads discard their bodies and sit
		/// outside any try, so a network error there reaches the caller.
		/// </summary>
		public static gameData getInfo()
		{
			gameData game = new gameData();
			try 
			{
				string url = consoleUrl + "getGameInfo";
				using WebClient client = new WebClient();
				Stream stream = client.OpenRead(url);
				StreamReader reader = new StreamReader(stream);
				// Only the first line is parsed, so the response must be a one-line JSON object;
				// anything else fails JObject.Parse and lands in the empty catch.
				string line = reader.ReadLine();
				stream.Close();
				var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(line);

				game.titleid = (string)jsonObj["titleid"];

				url = consoleUrl + "getLiveInfo";
				stream = client.OpenRead(url);
				reader = new StreamReader(stream);
				line = reader.ReadLine();
				stream.Close();
				jsonObj = Newtonsoft.Json.Linq.JObject.Parse(line);

				game.title = (string)jsonObj["fulltitle"];
			}
			catch
			{
			}

			string requestUrl = consoleUrl + "getGameInfo";

			using (WebClient client = new WebClient())
			{
				client.DownloadString(requestUrl);
			}

			requestUrl = consoleUrl + "getProfileInfo";
			using (WebClient client = new WebClient())
			{
				client.DownloadString(requestUrl);
			}

			requestUrl = consoleUrl + "getLiveInfo";
			using (WebClient client = new WebClient())
			{
				client.DownloadString(requestUrl);
			}
			return game;
		}

		/// <summary>
		/// Picks elements by their data-name attribute: div elements give the title and the large
		/// box art, and span elements give the title id and the resolution width and height.
		/// Single() throws unless exactly one body node exists. The "//div" and "//span" queries
		/// are absolute, so they search the whole document, and SelectNodes returns null when
		/// nothing matches, which makes the foreach throw.
		/// </summary>
		public static void getInfoHTML(string html)
		{
			HtmlDocument document = new HtmlDocument();
			document.LoadHtml(html);
			var details = document.DocumentNode.SelectNodes("//body").Single();

			foreach (HtmlNode node in details.SelectNodes("//div"))
			{
				// An element without data-name yields a null key, which matches no case and is
				// skipped.
				String custID = node.Attributes["data-name"] == null ? null : node.Attributes["data-name"].Value;
				switch(custID)
				{
					case "liveinfo.fulltitle":
						Console.WriteLine("Title: " + node.InnerText);
						break;
					case "liveinfo.images.boxart.large":
						Console.WriteLine("Image: " + node.InnerText);
						break;
				}
			}
			foreach (HtmlNode node in details.SelectNodes("//span"))
			{
				String custID = node.Attributes["data-name"] == null ? null : node.Attributes["data-name"].Value;
				switch(custID)
				{
					case "gameinfo.titleid":
						Console.WriteLine("TitleID: " + node.InnerText);
						break;
					case "gameinfo.resolution.width":
						Console.WriteLine("width: " + node.InnerText);
						break;
					case "gameinfo.resolution.height":
						Console.WriteLine("height: " + node.InnerText);
						break;
				}
			}
		}

		/// <summary>
		/// Turns each /Data/Game node into a gameData and stores the id with a "gdb" prefix. Each
		/// field is read in its own try, so a missing child node leaves only that field unset. Only
		/// spaces in title are escaped, as %20. A null title throws inside the outer try and yields
		/// an empty list.
		/// </summary>
		public static List<gameData> getGamesByCriteria(String title, String platform, DateTime? releaseDate)
		{
			List<gameData> games = new List<gameData>();
			try
			{
				string url = gamesDbUrl + "GetGamesList.php?name=" + title.Replace(" ", "%20");

				XmlDocument document = new XmlDocument();
				document.Load(url);
				XmlNodeList gameNodes = document.SelectNodes("/Data/Game");

				foreach(XmlNode game in gameNodes)
				{
					gameData g = new gameData();
					try {
						g.thegamedbid = "gdb" + game.SelectSingleNode("id").InnerText;
					}
					catch {}
					try {

						g.title = game.SelectSingleNode("GameTitle").InnerText;
					}
					catch{}
					try {

						g.platform = game.SelectSingleNode("Platform").InnerText;
					}
					catch{}
					try {
						// A missing or unparsable ReleaseDate leaves releaseDate at
						// default(DateTime), so that game cannot pass a non-null releaseDate
						// filter.
						g.releaseDate = Convert.ToDateTime(game.SelectSingleNode("ReleaseDate").InnerText, CultureInfo.InvariantCulture);
					}
					catch{}


					// When releaseDate is given, the parsed date must equal it exactly, time of
					// day included, so a midnight date fails a filter carrying any other time. A
					// null or empty platform accepts every game; otherwise the match is exact and
					// case-sensitive.
					try {
						
						//only add if platform and releaseDate are the same	
						if((releaseDate != null && !(g.releaseDate == (DateTime)releaseDate)))
						{
							continue;
						}
						if((platform == null || platform.Length == 0) || g.platform == platform)
						{
							games.Add(g);
						}
					}
					catch{}

				}
			}
			catch
			{
			}
			
			return games;
		}

		/// <summary>
		/// Unlike the fields, baseImgUrl is read outside any try, so a failed load or a missing
		/// baseImgUrl node throws to the caller. Image paths are concatenated to that base
		/// directly, with no separator added.
		/// </summary>
		public static gameData getGameDataByID(int gameID)
		{
			gameData g = new gameData();

			string url = gamesDbUrl + "GetGame.php?id=" + gameID;

			XmlDocument document = new XmlDocument();
			document.Load(url);
			string baseUrl = document.SelectSingleNode("/Data/baseImgUrl").InnerText;
			Console.WriteLine("base " + baseUrl);


			try {
				
				g.esrb = document.SelectSingleNode("/Data/Game/ESRB").InnerText;
			}
			catch {}
			try {

				g.platform = document.SelectSingleNode("/Data/Game/Platform").InnerText;
			}
			catch{}
			try {

				g.publisher = document.SelectSingleNode("/Data/Game/Publisher").InnerText;
			}
			catch{}
			try {

				g.developer = document.SelectSingleNode("/Data/Game/Developer").InnerText;
			}
			catch{}
			try {

				g.title = document.SelectSingleNode("/Data/Game/GameTitle").InnerText;
			}
			catch{}
			try {

				// Parsed with the invariant culture. On failure rating stays 0.
				g.rating = Convert.ToDouble(document.SelectSingleNode("/Data/Game/Rating").InnerText, CultureInfo.InvariantCulture);
			}
			catch{}
			try {

				g.trailer = document.SelectSingleNode("/Data/Game/Youtube").InnerText;
			}
			catch{}

			try {
				g.thegamedbid = "gdb" + document.SelectSingleNode("/Data/Game/id").InnerText;
			}
			catch{}

			try {
				// Only the boxart node whose side attribute is "front" is used; without one,
				// coverURL stays unset.
				g.coverURL = baseUrl + document.SelectSingleNode("/Data/Game/Images/boxart[@side='front']").InnerText;
			}
			catch{}

			try {

				g.bannerURL = baseUrl + document.SelectSingleNode("/Data/Game/Images/banner").InnerText;
			}
			catch{}

			try {

				g.fanartURL = baseUrl + document.SelectSingleNode("/Data/Game/Images/fanart/original").InnerText;
			}
			catch{}
			return g;
		}
	}
}
