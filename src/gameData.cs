/*
 * Holds one game's metadata in settable properties. Any field a source does not supply stays null,
 * or 0 for rating and default(DateTime) for releaseDate.
 */
using System;
using HtmlAgilityPack;
using Newtonsoft.Json;
using GiantBomb.Api;
using GiantBomb.Api.Model;
using TheGamesDBAPI;

namespace xbox360MediaInterface
{
    public class gameData
    {
        /// <summary>
        /// Holds the numeric id with a "gb" or "gdb" prefix, so ids from the two lookups differ
        /// even when their numbers match.
        /// </summary>
        public string thegamedbid { get; set; }
        public string title { get; set; }
        public string titleid { get; set; }
        public string developer { get; set; }
        public string publisher { get; set; }
        public string description { get; set; }
        public string esrb { get; set; }
        public double rating { get; set; }
        public string resolution { get; set; }
        public string bannerURL { get; set; }
        public string coverURL { get; set; }
        public string thumbnailURL { get; set; }
        public string platform { get; set; }
        public string trailer { get; set; }
        public string clearartURL { get; set; }
        public string fanartURL { get; set; }
        public DateTime releaseDate { get; set; }
    }
}
