/*
 * Plays scripted client sessions against the in-process game server and checks two things: the
 * scene dumps the player prints, and the server-side account afterwards. Each test makes a fresh
 * data folder and a device id, then edits that device's account under Accounts.Sync. It then runs
 * the guest sign-in prefix, its own taps, waits and show commands, and a final quit. Assertions
 * match dump lines of the form path: text, with the Russian strings as the game shows them. The
 * account is then read again under the same lock to check coins, chests and items.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Loto.Models;
using Xunit;

namespace Loto.Tests
{
    // Collections and chests (jobs 9 and 10), played through the player in real time with the server stand-in.
    public class ChestTests
    {
        // Sign-in as a guest (VK fails), then the main menu.
        const string Start = "wait 4\ntap loginGuest\nwait 4\n";

        // A new device whose account the setup prepares (chests won online, items); its daily bonus taken unless asked.
        static Account NewPlayer(out string data, Action<Account> setup, bool bonusDue = false)
        {
            data = Harness.NewData();
            string uid = Guid.NewGuid().ToString("N");
            // Writing the id into the data folder's device_id file ties the played session to the
            // account fetched below by that same id.
            File.WriteAllText(Path.Combine(data, "device_id"), uid);
            lock (Accounts.Sync)
            {
                var account = Accounts.ByUid(uid);
                // A bonus date of today counts as already taken, so the daily-bonus frame stays
                // out of the way; null leaves the bonus due, as
                // CompletedCollectionRaisesTheDailyBonus needs.
                account.LastBonus = bonusDue ? null : DateTime.UtcNow.Date;
                setup(account);
                return account;
            }
        }

        /// <summary>
        /// Every script is wrapped between the guest sign-in prefix and a final quit. A step of 0
        /// plays in real time (see FirstLoadingTests.RealTime), which the chest countdowns checked
        /// here depend on.
        /// </summary>
        static string Play(string script, string data)
        {
            // Word wrap and line breaks become runs of spaces in `show`.
            return Regex.Replace(Harness.Play(Start + script + "quit\n", data, step: 0f), " {2,}", " ");
        }

        /// <summary>
        /// Wins a chest and moves it straight into the inventory. It then sets the chest's
        /// Timestamp to now plus lifetime in the units of Accounts.Now(). ExpiredChestsAreDropped
        /// treats Timestamp as the moment the chest expires, so a short lifetime such as 15 lets a
        /// test watch the countdown end.
        /// </summary>
        static OwnedChest Kept(Account a, ChestType type, long lifetime = Accounts.ChestLifetime)
        {
            var chest = a.WinChest(type, 0);
            chest.InInventory = true;
            chest.Timestamp = Accounts.Now() + lifetime;
            return chest;
        }

        [Fact]
        public void CollectionsPageShowsEachThemeItsBonusAndAnItemsDescription()
        {
            string data;
            // Two copies of item 6 in theme 1 (Деревня, the second page) must show as progress 1 /
            // 12 with a counter of 2. Progress therefore counts distinct items, not copies.
            NewPlayer(out data, a => a.Items[1][6] = 2);
            // The last show comes after two steps back from Деревня, past Классика, and must show
            // Море.
            string output = Play("tap collectionsButtons\nwait 1\nshow\ntap NextCollection\nwait 1\nshow\ntap Items3\nwait 1\nshow\n"
                + "tap PrevCollection\nwait 1\ntap PrevCollection\nwait 1\nshow\n", data);
            const string page = "MainMenu/CollectionsFrame/Collections/";
            Assert.Contains(page + "CollectionName: Классика", output);
            Assert.Contains(page + "SilverCoinsBonus: +50", output);
            Assert.Contains(page + "GoldCoinsBonus: +1", output);
            Assert.Contains(page + "CollectionName: Деревня", output);
            Assert.Contains(page + "SilverCoinsBonus: +100", output);
            Assert.Contains(page + "CollectionProgress: 1 / 12", output);
            Assert.Contains(page + "Items6/CounterMesh: 2", output);
            Assert.Contains("MainMenu/Tooltip/TextMesh: Этот предмет можно получить в теме Деревня за второй закрытый ряд", output);
            Assert.Contains(page + "CollectionName: Море", output);
        }

        [Fact]
        public void PendingChestsAreOpenedOrKeptAndKeptOnesOpenFromTheCollectionsPage()
        {
            string data;
            var account = NewPlayer(out data, a =>
            {
                a.WinChest(ChestType.Silver, 1);
                a.WinChest(ChestType.Bronze, 1);
            });
            // Bronze chests cost 200 (see the kept ones in
            // FifthChestAsksFirstAndIsLeftWhenFourAreKept), so the 500 dialog is the silver
            // chest's, and it is opened. CloseButton on the bronze one keeps it instead. It then
            // shows in slot Chests0 of the collections page, where it is opened for 200. The two
            // shows two seconds apart there catch its countdown moving.
            string output = Play("tap OpenButton\nwait 2\nshow\ntap ReturnButton\nwait 2\nshow\ntap CloseButton\nwait 2\n"
                + "tap collectionsButtons\nwait 1\nshow\nwait 2\nshow\ntap Chests0\nwait 1\ntap OpenButton\nwait 2\ntap ReturnButton\nwait 1\n"
                + "tap NextCollection\nwait 1\nshow\n", data);
            Assert.Contains("MainMenu/OpenChestMenuView/OpenLabel: Открыть сундук за 500 монет?", output);
            Assert.Contains("MainMenu/OpenChestMenuView/Chest/Item [sprite]", output);
            Assert.Contains("MainMenu/OpenChestMenuView/OpenLabel: Открыть сундук за 200 монет?", output);
            Assert.Contains("MainMenu/CollectionsFrame/Chests/Chests0/OpenText/PriceText: 200", output);
            // The countdown is fixed-width HH:MM:SS, so an ordinal string comparison orders the
            // times. The first reading must be greater than the last, because the time left runs
            // down.
            var timers = Regex.Matches(output, "Chests0/TimePanel/TimeText: (\\d\\d:\\d\\d:\\d\\d)").Select(m => m.Groups[1].Value).ToArray();
            Assert.True(timers.Length >= 2 && string.CompareOrdinal(timers[0], timers[timers.Length - 1]) > 0, output);
            Assert.Contains("MainMenu/CollectionsFrame/Collections/CollectionName: Деревня", output);
            Assert.Contains("MainMenu/CollectionsFrame/Collections/CollectionProgress: 2 / 12", output);
            lock (Accounts.Sync)
            {
                Assert.Empty(account.Chests);
                // 500 for the silver chest plus 200 for the bronze one.
                Assert.Equal(Accounts.StartSilver - 500 - 200, account.Silver);
                // Exactly two distinct theme-1 items, one of them among items 0-2: each chest gave
                // one item, and the bronze chest's item came from that range.
                Assert.Equal(2, account.Items[1].Count(n => n > 0));
                Assert.True(account.Items[1][0] + account.Items[1][1] + account.Items[1][2] == 1, "a bronze chest holds items 0-2");
            }
        }

        [Fact]
        public void ChestTooDearIsNotOpened()
        {
            string data;
            var account = NewPlayer(out data, a =>
            {
                // 300 coins fall short of the gold chest's price, so the open must be refused and
                // leave the coins, the chest and every item count at zero change.
                a.Silver = 300;
                a.WinChest(ChestType.Gold, 0);
            });
            string output = Play("tap OpenButton\nwait 1\nshow\n", data);
            Assert.Contains("notifyText: Недостаточно монет, чтобы открыть сундук", output);
            lock (Accounts.Sync)
            {
                Assert.Equal(300, account.Silver);
                Assert.Single(account.Chests);
                Assert.All(account.Items, items => Assert.All(items, n => Assert.Equal(0, n)));
            }
        }

        [Fact]
        public void FifthChestAsksFirstAndIsLeftWhenFourAreKept()
        {
            string data;
            var account = NewPlayer(out data, a =>
            {
                // Fills the inventory with MaxKept bronze chests before the pending gold chest's
                // dialog comes up.
                for (int i = 0; i < Accounts.MaxKept; i++)
                {
                    Kept(a, ChestType.Bronze);
                }
                a.WinChest(ChestType.Gold, 2);
            });
            // With the inventory full, closing the gold chest's dialog asks first; buttonOkTwo
            // confirms leaving anyway. The gold chest is then discarded, not kept, and the page
            // still shows the MaxKept bronze chests at 200 each.
            string output = Play("tap CloseButton\nwait 1\nshow\ntap buttonOkTwo\nwait 2\ntap collectionsButtons\nwait 1\nshow\n", data);
            Assert.Contains("notifyText: В инвентаре нет места. Всё равно выйти?", output);
            for (int i = 0; i < Accounts.MaxKept; i++)
            {
                Assert.Contains("Chests/Chests" + i + "/OpenText/PriceText: 200", output);
            }
            lock (Accounts.Sync)
            {
                Assert.Equal(Accounts.MaxKept, account.Chests.Count);
                Assert.All(account.Chests, c => Assert.True(c.InInventory));
            }
        }

        [Fact]
        public void ExpiredChestsAreDropped()
        {
            string data;
            OwnedChest late = null;
            var account = NewPlayer(out data, a =>
            {
                late = a.WinChest(ChestType.Silver, 0);
                // A pending chest whose Timestamp is a second in the past has already expired.
                late.Timestamp = Accounts.Now() - 1;
                Kept(a, ChestType.Gold, 15);
            });
            // The expired silver chest must never be offered, so OpenChestMenuView never appears.
            // The kept gold chest, given 15, must be caught with less than ten seconds left and
            // then vanish from slot 0. Everything from the last timer line on must lack its
            // renderer and price, and the tap on the emptied slot opens no dialog.
            string output = Play("tap collectionsButtons\nwait 1\nshow\nwait 8\nshow\ntap Chests0\nwait 1\nshow\n", data);
            Assert.DoesNotContain("OpenChestMenuView", output);
            Assert.Matches("Chests0/TimePanel/TimeText: 00:00:0\\d", output);
            string after = output.Substring(output.LastIndexOf("Chests0/TimePanel/TimeText"));
            Assert.DoesNotContain("Chests0/ChestRenderer", after);
            Assert.DoesNotContain("Chests0/OpenText/PriceText", after);
            lock (Accounts.Sync)
            {
                Assert.DoesNotContain(late, account.Chests);
            }
        }

        [Fact]
        public void CompletedCollectionRaisesTheDailyBonus()
        {
            string data;
            // Owning every item of theme 0 (Классика) completes that collection; the daily bonus
            // is left due so its frame comes up.
            var account = NewPlayer(out data, a => Array.Fill(a.Items[0], 1), bonusDue: true);
            string output = Play("wait 8\nshow\ntap ButtonTake\nwait 2\n", data);
            // The completed theme adds the same +50 silver and +1 gold its collections page lists.
            Assert.Contains("MainMenu/DailyBonusFrame/CollectionsSilver: +50", output);
            Assert.Contains("MainMenu/DailyBonusFrame/CollectionsGold: +1", output);
            // 150 silver in all, 50 of them from the completed collection, and the account gains
            // exactly that once ButtonTake is pressed.
            Assert.Contains("MainMenu/DailyBonusFrame/TotalSilver: +150", output);
            lock (Accounts.Sync)
            {
                Assert.Equal(Accounts.StartSilver + 150, account.Silver);
            }
        }
    }
}
