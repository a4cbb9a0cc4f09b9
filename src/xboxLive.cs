/*
 * Loads a profile as XML, takes the name of the game being played from its status text, and looks
 * that name up through FreeStyleParser to pick a matching game, whose title it prints. The
 * returned xboxLiveData has no members, so the lookup's result reaches only the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace xbox360MediaInterface
{
    public class xboxLiveData
    {
    }
	public class xboxLive
    {
        public static string profileUrl = "https://xboxapi.com/xml/profile/";
        /// <summary>
        /// Console ID (gamertag) as string
        /// </summary>
        /// <returns>xboxLiveData object</returns>
        public static xboxLiveData getLiveData(String liveProfile)
        {
			xboxLiveData ret = new xboxLiveData();
			try
			{
				string url = profileUrl + liveProfile;

				XmlDocument document = new XmlDocument();
				document.Load(url);
				// Lower-cases the status, deletes "online playing", then cuts at the first '-'.
				// For example, "Online playing Some Game - Campaign" becomes " some game " with
				// its spaces kept. A status without '-' makes Remove throw, and the catch returns
				// the empty result.
				string status = document.SelectSingleNode("Data/Player/Status/Online_Status").InnerText.ToLower().Replace("online playing","");
				status = status.Remove(status.IndexOf('-'));

				gameData game = new gameData();
				List<gameData> games = FreeStyleParser.getGamesByCriteria(status, "Microsoft Xbox 360", null);
				// A single hit is taken directly. Otherwise the last result whose title appears in
				// the status wins, and with no match game stays empty.
				if(games.Count == 1)
				{
					game = games[0];
				}
				else
				{
					foreach(var g in games)
					{
						if(g.title != null && status.ToLower().Contains(g.title.ToLower()))
						{
							game = g;
						}
					}
				}

				Console.WriteLine("playing " + game.title);

			}
			catch{}
			return ret;
        }
    }
}
