/*
 * Converts game records from the GiantBomb.Api and TheGamesDBAPI libraries into gameData objects,
 * either one game by numeric id or a list from a title search. Ids are stored as strings prefixed
 * "gb" or "gdb". Each group of fields is set inside its own try with an empty catch, so a missing
 * value skips only the rest of its group, and a game with gaps is still returned. Image paths from
 * the second library are joined to baseGamesDbUrl after their leading slashes are trimmed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

using GiantBomb.Api;
using GiantBomb.Api.Model;
using TheGamesDBAPI;

namespace xbox360MediaInterface
{
    public class giantBomb
    {
        private static string baseGamesDbUrl = "http://legacy.thegamesdb.net/banners/";
        public static string apiKey = "YOUR_GIANTBOMB_API_KEY";
        /// <summary>
        /// GetGame sits outside every try, so its failures reach the caller. Order inside the
        /// groups matters: a null Image leaves title set but both URLs unset, and a null
        /// OriginalReleaseDate makes the cast throw after platform is set, which skips developer,
        /// publisher, description and esrb.
        /// </summary>
        public static gameData getGamesByID(int gameID)
        {

            gameData g = new gameData();
            GiantBombRestClient client = new GiantBombRestClient(apiKey);
            var res = client.GetGame(gameID);
            try
            {
                g.thegamedbid = "gb" + res.Id;
            }
            catch { }
            try
            {
                g.title = res.Name;
                g.coverURL = res.Image.SuperUrl;
                g.thumbnailURL = res.Image.ThumbUrl;
            }
            catch { }
            try
            {
                g.platform = res.Platforms.Count > 0 ? res.Platforms[0].Name : "";
                g.releaseDate = (DateTime)res.OriginalReleaseDate;
                g.developer = res.Developers.Count > 0 ? res.Developers[0].Name : "";
                g.publisher = res.Publishers.Count > 0 ? res.Publishers[0].Name : "";
                g.description = res.Deck;
                if (res.OriginalGameRating != null)
                {
                    // Keeps the text from "ESRB:" up to the next double quote, with the prefix
                    // included. For example, [{"name":"ESRB: T"}] gives "ESRB: T". If "ESRB:" is
                    // absent, index is -1 and IndexOf throws on that start; if no quote follows,
                    // len is negative and Substring throws.
                    int index = res.OriginalGameRating.IndexOf("ESRB:");
                    int len = res.OriginalGameRating.IndexOf('\"', index) - index;
                    g.esrb = res.OriginalGameRating.Substring(index, len);
                    Console.WriteLine(g.esrb);
                }
            }
            catch { }
            return g;
        }
        /// <summary>
        /// Filters the search results the same way the XML search does, except that the platform
        /// must equal the name of any of the game's platforms. A null Platforms list throws in the
        /// filter try, and that game is silently dropped. A null OriginalReleaseDate leaves the
        /// default date, which fails any date filter.
        /// </summary>
        public static List<gameData> getGamesByCriteria(String title, String platform, DateTime? releaseDate)
        {
            List<gameData> games = new List<gameData>();
            GiantBombRestClient client = new GiantBombRestClient(apiKey);
            var gs = client.SearchForGames(title, 1, 100);
            foreach (var game in gs)
            {
                gameData g = new gameData();
                try
                {
                    g.thegamedbid = "gb" + game.Id;
                }
                catch { }
                try
                {
                    g.title = game.Name;
                    // Swaps the "/scale_large/" path segment for "/original/"; a URL without that
                    // segment is kept as is.
                    g.coverURL = game.Image.SuperUrl.Replace("/scale_large/","/original/");
                    g.thumbnailURL = game.Image.ThumbUrl;
                }
                catch { }
                try
                {
                    g.releaseDate = (DateTime)game.OriginalReleaseDate;
                    g.developer = game.Developers.Count > 0 ? game.Developers[0].Name : "";
                }
                catch { }
                try
                {

                    //only add if platform and releaseDate are the same
                    if ((releaseDate != null && !(g.releaseDate == (DateTime)releaseDate)))
                    {
                        continue;
                    }
                    if ((platform == null || platform.Length == 0) || game.Platforms.Exists(p => p.Name == platform))
                    {
                        games.Add(g);
                    }
                }
                catch { }

            }
            return games;
        }

        /// <summary>
        /// Returns one URL per image, rewritten from "/scale_large/" to "/scale_tiny/". Any
        /// failure, including a null Images list, returns what was collected so far, which may be
        /// empty.
        /// </summary>
        public static List<string> getAlternatePosters(int gameID)
        {
            List<string> availableCovers = new List<string>();
            GiantBombRestClient client = new GiantBombRestClient(apiKey);
            try
            {
                var images = client.GetGame(gameID).Images;
                foreach (var image in images)
                {
                    availableCovers.Add(image.SuperUrl.Replace("/scale_large/", "/scale_tiny/"));
                }
            }
            catch (Exception ex) { }
            return availableCovers;
        }

        /// <summary>
        /// thumbnailURL reuses the full cover URL. Fanart takes the first screenshot, or else the
        /// first fanart image. A null ClearLogo throws only after the cover and fanart are set, so
        /// only clearartURL is lost. An unparsable ReleaseDate skips developer, publisher,
        /// description, esrb and trailer.
        /// </summary>
        public static gameData getGamesDBByID(int gameID)
        {

            gameData g = new gameData();
            TheGamesDBAPI.Game res = TheGamesDBAPI.GamesDB.GetGame(gameID);
            try
            {
                g.thegamedbid = "gdb" + res.ID;
            }
            catch { }
            try
            {
                g.title = res.Title;
                g.coverURL = baseGamesDbUrl + res.Images.BoxartFront.Path.TrimStart('/');
                g.thumbnailURL = g.coverURL;
                if (res.Images.Screenshots.Count > 0)
                {
                    g.fanartURL = baseGamesDbUrl + res.Images.Screenshots[0].Path.TrimStart('/');
                }
                else if (res.Images.Fanart.Count > 0)
                {
                    g.fanartURL = baseGamesDbUrl + res.Images.Fanart[0].Path.TrimStart('/');
                }
                g.clearartURL = baseGamesDbUrl + res.Images.ClearLogo.Path.TrimStart('/');
            }
            catch { }
            try
            {
                g.platform = res.Platform;
                g.releaseDate = DateTime.Parse(res.ReleaseDate, CultureInfo.InvariantCulture);
                g.developer = res.Developer;
                g.publisher = res.Publisher;
                g.description = res.Overview;
                g.esrb = res.ESRB;
                g.trailer = res.YouTube;
            }
            catch { }
            return g;
        }

        /// <summary>
        /// Runs one legacy search and then one GetGame request per result, so n results cost n+1
        /// calls. No date filter is applied, and a null platform is sent as an empty string. If a
        /// detail fetch fails, the error is printed and the game is still added, built from a
        /// freshly constructed Game.
        /// </summary>
        public static List<gameData> getGamesDBByCriteria(String title, String platform)
        {
            List<gameData> games = new List<gameData>();
            if (platform == null)
                platform = "";
            GameSearchResult[] gs = TheGamesDBAPI.GamesDB.GetGamesLegacy(title, platform, "");
            foreach (var game in gs)
            {
                gameData g = new gameData();
                TheGamesDBAPI.Game detailsres = new TheGamesDBAPI.Game();
                try
                {
                    detailsres = TheGamesDBAPI.GamesDB.GetGame(game.ID);
                    g.thegamedbid = "gdb" + detailsres.ID;
                }
                catch (Exception ex) { Console.WriteLine("Error getting game data: " + ex.Message); }
                try
                {
                    g.title = detailsres.Title;
                    g.coverURL = baseGamesDbUrl + detailsres.Images.BoxartFront.Path.TrimStart('/');
                    g.thumbnailURL = baseGamesDbUrl + detailsres.Images.BoxartFront.Thumb.TrimStart('/');
                    if (detailsres.Images.Screenshots.Count > 0)
                    {
                        g.fanartURL = baseGamesDbUrl + detailsres.Images.Screenshots[0].Path.TrimStart('/');
                    }
                    else if (detailsres.Images.Fanart.Count > 0)
                    {
                        g.fanartURL = baseGamesDbUrl + detailsres.Images.Fanart[0].Path.TrimStart('/');
                    }
                }
                catch { }
                try
                {
                    g.releaseDate = DateTime.Parse(detailsres.ReleaseDate, CultureInfo.InvariantCulture);
                    g.developer = detailsres.Developer;
                }
                catch { }
                try
                {
                    games.Add(g);
                }
                catch { }
            }
            return games;
        }
    }
}
