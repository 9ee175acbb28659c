/*
 * Runs the championship results screen against the test server. The constructor registers a client
 * and moves the championship end a minute into the past. Each test then seeds member accounts so
 * Ann lands on a chosen place and builds the screen's objects by hand. It waits for the animator's
 * "on" trigger before checking the rows, the prize texts, the leaderboard reports and which menu
 * the button opens. Only the last test moves the end into the future.
 */
using System.Collections.Generic;
using System.Linq;
using SmartFoxServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The championship results screen, as the game asks the server stand-in for them.
    public class ChampEndTests : OnlineTest
    {
        public ChampEndTests()
        {
            NewClient();
            Register();
            // An end one minute ago makes the championship count as finished;
            // NotEndedOpensTheNextMenuAtOnce overrides this with a time a day ahead.
            server.ChampEnd = System.DateTime.UtcNow.AddMinutes(-1);
        }

        // Ann has the place given among the championship's members: those above her score more.
        void Place(int place, int annScore = 30)
        {
            (AccountOf("m_ann").ChampMember, AccountOf("m_ann").ChampScore) = (true, annScore);
            // Worked example: place 3 with annScore 30 adds p1 scoring 32 and p2 scoring 31, so
            // exactly two members rank above Ann and she is third; ids start at 1001.
            for (int i = 1; i < place; i++)
                server.Accounts.Add(new Account { Id = 1000 + i, Login = "p" + i, Name = "Player " + i, ChampMember = true, ChampScore = annScore + place - i });
        }

        /// <summary>
        /// Gives each row the three text meshes and the sprite renderer that champEnd fills; the
        /// photo renderer sits on the row's own object.
        /// </summary>
        static champLider Row(string name)
        {
            var row = new GameObject(name).AddComponent<champLider>();
            (row.score, row.num, row.NamePlayer) = (Make<TextMesh>(), Make<TextMesh>(), Make<TextMesh>());
            row.photo = row.gameObject.AddComponent<SpriteRenderer>();
            return row;
        }

        /// <summary>
        /// Wires every field champEnd reads: three top rows, Ann's own row, an animator, a button
        /// at (0, -4) and both follow-up menus. The menus start inactive so the test can see which
        /// one the button opens. champBonus is parented under the bonus menu so it shows only when
        /// that menu does.
        /// </summary>
        static champEnd Screen()
        {
            var screen = new GameObject("champ end").AddComponent<champEnd>();
            screen.users = new List<champLider> { Row("1"), Row("2"), Row("3") };
            screen.me = Row("me");
            (screen.anim, screen.button) = (screen.gameObject.AddComponent<Animator>(), Button(0, -4));
            (screen.StartMenu, screen.BonusMenu) = (new GameObject("start menu"), new GameObject("bonus menu"));
            screen.StartMenu.SetActive(false);
            screen.BonusMenu.SetActive(false);
            var bonus = screen.cbonus = new GameObject("bonus").AddComponent<champBonus>();
            bonus.transform.parent = screen.BonusMenu.transform;
            (bonus.place, bonus.gold, bonus.energy, bonus.boost) = (Make<TextMesh>(), Make<TextMesh>(), Make<TextMesh>(), Make<TextMesh>());
            (bonus.prize, bonus.noPrize) = (new GameObject("prize"), new GameObject("no prize"));
            return screen;
        }

        [Fact]
        public void StandingsFillTheRowsByPlace()
        {
            Place(3);
            // A member scoring 1 ranks below Ann, so it must not reach the three top rows.
            server.Accounts.Add(new Account { Id = 2000, Login = "low", Name = "Low", ChampMember = true, ChampScore = 1 });
            // Only p1 gets a photo; the wait further down needs its download to become the first
            // row's sprite.
            AccountOf("p1").Photo = Png(2, 2);
            var screen = Screen();
            Until(() => screen.anim.triggers.Contains("on"));
            Assert.Equal(new[] { "p1", "p2", "m_ann" }, screen.users.Select(u => u.login));
            // 32 is 30 + 3 - 1 from Place, and the space in "Player 1" comes out as a line break.
            Assert.Equal(("32", "1", "Player\n1"), (screen.users[0].score.text, screen.users[0].num.text, screen.users[0].NamePlayer.text));
            Assert.Equal(("3", "m_ann"), (screen.me.num.text, screen.me.login));
            // Ann already appears among the top three, so her separate row stays hidden.
            Assert.False(screen.me.gameObject.activeSelf);
            Until(() => screen.users[0].photo.sprite != null);
            Tap(screen.button);
            Assert.True(screen.BonusMenu.activeSelf);
            // With a prize, the tap hides both the screen itself and the start menu.
            Assert.False(screen.StartMenu.activeSelf || screen.gameObject.activeSelf);
        }

        /// <summary>
        /// Columns are place, championship id, the googlePlay pref, then the expected gold, energy
        /// and boost texts. The prizes depend on both place and championship: first place gives
        /// 250000 gold in championship 1 but 1500000 in 2, and place 101 gets nothing.
        /// </summary>
        [Theory]
        [InlineData(1, 1, 1, "250000", "0", "0")]
        [InlineData(1, 2, 1, "1500000", "0", "3")]
        [InlineData(2, 1, 1, "150000", "0", "1")]
        [InlineData(2, 2, 0, "500000", "0", "4")]
        [InlineData(3, 1, 1, "50000", "0", "2")]
        [InlineData(3, 2, 1, "250000", "0", "5")]
        [InlineData(7, 1, 1, "0", "3", "")]
        [InlineData(7, 2, 1, "0", "10", "")]
        [InlineData(30, 1, 1, "0", "1", "")]
        [InlineData(30, 2, 1, "0", "5", "")]
        [InlineData(60, 2, 1, "0", "1", "")]
        [InlineData(101, 1, 1, "0", "0", "")]
        public void PrizesAndTheLeaderboardFollowThePlace(int place, int champ, int googlePlay, string gold, string energy, string boost)
        {
            Place(place);
            server.ChampId = champ;
            PlayerPrefs.SetInt("googlePlay", googlePlay);
            NPBinding.GameServices.reportedScores.Clear();
            var screen = Screen();
            Until(() => screen.anim.triggers.Contains("on"));
            var bonus = screen.cbonus;
            Assert.Equal((place.ToString(), gold, energy, boost), (bonus.place.text, bonus.gold.text, bonus.energy.text, bonus.boost.text));
            // Places 1 to 100 show the prize object, and 101 shows the no-prize one.
            bool prize = place <= 100;
            Assert.Equal(prize, bonus.prize.activeSelf);
            Assert.NotEqual(prize, bonus.noPrize.activeSelf);
            var reported = new KeyValuePair<string, long>("LEADERBOARD_ID_CHAMP_" + champ, 30);
            // Only places 1 to 3 with googlePlay set to 1 report Ann's score of 30 to that
            // championship's leaderboard; every other case leaves the reported list empty.
            Assert.Equal(place <= 3 && googlePlay == 1 ? new[] { reported } : new KeyValuePair<string, long>[0], NPBinding.GameServices.reportedScores);
            Tap(screen.button);
            // The button opens the bonus menu when there is a prize and the start menu otherwise.
            Assert.Equal(prize, screen.BonusMenu.activeSelf);
            Assert.NotEqual(prize, screen.StartMenu.activeSelf);
        }

        [Fact]
        public void NotEndedOpensTheNextMenuAtOnce()
        {
            // An end a day away means the championship is still running: the screen must switch
            // straight to the start menu, deactivate itself and fire no animator trigger.
            server.ChampEnd = System.DateTime.UtcNow.AddDays(1);
            var screen = Screen();
            Until(() => screen.StartMenu.activeSelf);
            Assert.False(screen.gameObject.activeSelf || screen.anim.triggers.Any());
        }
    }
}
