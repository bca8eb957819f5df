/*
 * Maps the code's text keys, each starting with an asterisk, to the English text shown for them.
 * The scene builders and theme data put such keys into text fields, for example "*Menu" on the
 * pause button, "*You have been disconnected" on the disconnect menu and Game.visibleNames entries
 * like "*Village", and this table holds their English wording. Most values repeat the key without
 * its asterisk. Identifier-style keys such as "*OpenChest?" or "*UnableToOpenChestDueToTimeout"
 * carry different, fuller text. The class is internal, so only its own assembly reads it.
 */
using System.Collections.Generic;

namespace Loto.Data.Languages
{
    /// <summary>
    /// English texts of the keys the code uses.
    /// </summary>
    internal static class English
    {
        /// <summary>
        /// Lookups use the default comparer, which is ordinal and case-sensitive, so "*COINS" and
        /// "*Coins" would be separate keys, and "*It’s great!" matches only with its typographic
        /// apostrophe. The initializer calls Add for each pair, so a duplicate key throws while the
        /// class initializes, and every later use of English then fails. Entries are listed in
        /// ordinal key order, which makes duplicates easy to spot. Some values begin or end with a
        /// space, as in " by completing the first row" or "This item can be acquired in the theme
        /// ", and those spaces are part of the text.
        /// </summary>
        public static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "*After purchasing any amount of coins, all ads will be removed", "After purchasing any amount of coins, all ads will be removed" },
            { "*AlreadyPlaying", "Already playing" },
            { "*Autoplace token special ability will place tokens on the next revealed number (if exists)", "Autoplace token special ability will place tokens on the next revealed number (if exists)" },
            { "*BuyTicket?", "Buy a ticket?" },
            { "*ByWinning0", " by completing the first row" },
            { "*ByWinning1", " by completing the second row" },
            { "*ByWinning2", " by completing a whole ticket" },
            { "*ByWinning4Ticket", " by winning with a fourth ticket" },
            { "*COINS", "COINS" },
            { "*Cancel", "Cancel" },
            { "*Chest", "Chest" },
            { "*Classic", "Classic" },
            { "*Creating room...", "Creating room..." },
            { "*Day", "Day" },
            { "*Do you really want to exit?", "Do you really want to exit?" },
            { "*Enjoying playing Loto?", "Enjoying playing Loto?" },
            { "*Exit", "Exit" },
            { "*Failed to create room", "Failed to create room" },
            { "*Feedback email", "Please tell us what to improve by email" },
            { "*Great! Can you let others know and give us a review?", "Great! Can you let others know and give us a review?" },
            { "*Invite", "Invite" },
            { "*It’s great!", "It’s great!" },
            { "*JUST DO IT!", "JUST DO IT!" },
            { "*Joining room...", "Joining room..." },
            { "*LetsPlayLoto!", "Let's play Loto!" },
            { "*Menu", "Menu" },
            { "*No thanks", "No thanks" },
            { "*Not so much", "Not so much" },
            { "*NotEnoughSpaceInventory.ExitAnyway?", "Not enough space in the inventory. Exit anyway?" },
            { "*Now", "Now" },
            { "*Off", "Off" },
            { "*Ok", "Ok" },
            { "*On", "On" },
            { "*Oops, Something went wrong! Please try again later", "Oops, Something went wrong! Please try again later" },
            { "*OpenChest?", "Open the chest for" },
            { "*Play Loto every day to get the maximum daily bonus", "Play Loto every day to get the maximum daily bonus" },
            { "*RATING", "RATING" },
            { "*Room is already full", "Room is already full" },
            { "*Sea", "Sea" },
            { "*Sign in with social network account to keep your progress safe", "Sign in with social network account to keep your progress safe" },
            { "*Stop this!", "Stop this!" },
            { "*Success! Now your game progress is safe!", "Success! Now your game progress is safe!" },
            { "*Sure!", "Sure!" },
            { "*The more tickets you have, the higher your chance to win", "The more tickets you have, the higher your chance to win" },
            { "*ThisItemCanBeAcquiredFrom", "This item can be acquired in the theme " },
            { "*UnableToConnect.YouWillBePromptedAgain.Quit?", "Unable to connect. You will be asked again later. Quit?" },
            { "*UnableToOpenChest", "Unable to open the chest" },
            { "*UnableToOpenChestDueToTimeout", "Unable to open the chest: the server did not answer in time" },
            { "*UnableToOpenChestInsufficientMoney", "Not enough coins to open the chest" },
            { "*Use Crossed barrel special ability to place token on the missed number", "Use Crossed barrel special ability to place token on the missed number" },
            { "*Use Lamp special ability to highlight current numbers", "Use Lamp special ability to highlight current numbers" },
            { "*Using the special abilities increase your chances of winning", "Using the special abilities increase your chances of winning" },
            { "*Village", "Village" },
            { "*WaitingForPlayer", "Waiting for a player..." },
            { "*You are offline", "You are offline" },
            { "*You have been disconnected", "You have been disconnected" },
            { "*chestCoins", "coins" },
            { "*gold coins", "gold coins" },
            { "*silver coins", "silver coins" },
        };
    }
}
