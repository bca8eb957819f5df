using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

namespace Loto.Tests
{
    // The first-loading scene: sign-in at start, the guest button and the VK button, played through the player.
    public class FirstLoadingTests
    {
        // Real time where the sign-in must answer within the game's 3 s: at the fixed step game time runs ten times faster.
        const float RealTime = 0f;

        public static Account AccountOf(string output)
        {
            lock (Accounts.Sync)
            {
                // The first "uid" field in the printed JSON names the account; the lock keeps the
                // account store still while it is read.
                return Accounts.ByUid(Regex.Match(output, "\"uid\":\"([^\"]+)\"").Groups[1].Value);
            }
        }

        [Fact]
        public void WithoutAnAnswerTheMenuLoadsAfterThreeSeconds()
        {
            // A listener on a free port (port 0 lets the system choose) takes connections but
            // never answers, so the sign-in request hangs.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string output = Harness.Play("wait 2\nshow\nwait 4\nshow\nquit\n", withServer: false, httpPort: ((IPEndPoint)silent.LocalEndpoint).Port);
                // No main-menu line may come before the Timeout line. After it the menu must show
                // zero silver, because no account was loaded.
                int timeout = output.IndexOf("Timeout");
                Assert.True(timeout > 0, output);
                Assert.DoesNotContain("MainMenu/", output.Substring(0, timeout));
                Assert.Contains("MainMenu/InfoBar/silverCoins_t: 0", output.Substring(timeout));
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void GuestButtonShownWhenVkFailsLeadsToTheMenu()
        {
            string output = Harness.Play("wait 4\ntap loginGuest\nwait 4\nshow\nquit\n", step: RealTime);
            Assert.Contains("Error while getting VK user info: Not logged in", output);
            Assert.DoesNotContain("no such object", output);
            // The name and both coin counts on the menu must match the server account found by the
            // printed uid.
            var account = AccountOf(output);
            Assert.Contains("MainMenu/NameTextMesh: " + account.Name, output);
            Assert.Contains("MainMenu/InfoBar/silverCoins_t: " + account.Silver, output);
            Assert.Contains("MainMenu/InfoBar/goldCoins_t: " + account.Gold, output);
        }

        [Fact]
        public void VkButtonBindsTheAccountAndTheNextStartSignsStraightIn()
        {
            string data = Harness.NewData();
            string output = Harness.Play("wait 4\ntap loginVkontakte\nwait 4\nshow\nquit\n", data, step: RealTime);
            var account = AccountOf(output);
            // After the VK button the account must carry the VK account type and user id, and the
            // menu shows the VK user's name.
            Assert.Equal(2, account.AccType);
            Assert.Equal("100001", account.AccId);
            Assert.Contains("MainMenu/NameTextMesh: Ivan Petrov", output);

            // A second start on the same data folder signs straight in: the buttons are never
            // enabled, and the profile picture gets a sprite.
            string again = Harness.Play("wait 4\nshow\nquit\n", data, step: RealTime);
            Assert.DoesNotContain("ENABLE BUTTONS True", again);
            Assert.Contains("MainMenu/NameTextMesh: Ivan Petrov", again);
            Assert.Contains("MainMenu/ProfilePicture [sprite]", again);
        }

        [Fact]
        public void FailedVkSignInShowsTheButtonsAgain()
        {
            // A saved VK session of a user VK no longer knows: users.get fails, the buttons come back and work.
            string data = Harness.NewData();
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"vk.user_id\":\"999\"}");
            string output = Harness.Play("wait 4\ntap loginVkontakte\nwait 4\nshow\nquit\n", data, step: RealTime);
            Assert.Contains("Error while getting VK user info: Invalid user id", output);
            Assert.Contains("ENABLE BUTTONS True", output);
            Assert.Contains("MainMenu/NameTextMesh: Ivan Petrov", output);
        }
    }
}
