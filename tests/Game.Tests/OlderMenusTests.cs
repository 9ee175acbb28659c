/*
 * Drives the older menu and store components through engine frames and taps, then checks the mt
 * fields, PlayerPrefs values, active objects, texts and sprites they leave behind. Each test
 * builds its objects directly. Button yields a tappable object with a 2D box collider, placed by
 * its argument. Make creates a bare component. EngineLoop is then stepped until the component has
 * run its start-up code. The static helpers Cards and Card assemble a card list and a store card,
 * so several tests share one layout. Tests that switch scenes register the scenes they load in
 * EngineLoop.Scenes as set-up actions before loading them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The menus and store of the earlier version, which keep their state in mt and PlayerPrefs.
    public class OlderMenusTests : GameTest
    {
        /// <summary>
        /// Each test starts with a main camera made through the base helper, before any object is
        /// built.
        /// </summary>
        public OlderMenusTests() => MainCamera(kept: true);

        [Fact]
        public void MainMenuFirstRunTogglesAndTriggers()
        {
            var menu = Button(0).AddComponent<main_menu_in_main_menu>();
            var anim = menu.gameObject.AddComponent<Animator>();
            menu.music = Button(3);
            menu.sound = Button(-3);
            menu.disable_music = new GameObject("music off");
            menu.disable_sound = new GameObject("sound off");
            // One frame lets the menu run its first-run start-up. It writes 250 coins and music
            // and sound both on, and leaves both off markers hidden.
            EngineLoop.Frame();
            Assert.True(mt.music && mt.sound);
            Assert.Equal((250, 1, 1), (PlayerPrefs.GetInt("money"), PlayerPrefs.GetInt("music"), PlayerPrefs.GetInt("sound")));
            Assert.False(menu.disable_music.activeSelf || menu.disable_sound.activeSelf);

            // Each tap on the music button flips the flag, shows or hides its off marker and
            // stores 0 or 1, so two taps return to the start.
            Tap(menu.music);
            Assert.False(mt.music);
            Assert.True(menu.disable_music.activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("music"));
            Tap(menu.music);
            Assert.True(mt.music);
            Assert.Equal(1, PlayerPrefs.GetInt("music"));
            Tap(menu.sound);
            Assert.False(mt.sound);
            Assert.True(menu.disable_sound.activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("sound"));

            // Tapping the menu object itself alternates the animator trigger, starting with on, so
            // three taps record on, off, on.
            Tap(menu.gameObject);
            Tap(menu.gameObject);
            Tap(menu.gameObject);
            Assert.Equal(new[] { "on", "off", "on" }, anim.triggers);
        }

        // A card list of five cards, 2 apart, on a "scrol" area.
        static card_sort Cards()
        {
            // Width 2 is the spacing the list keeps between cards, which is why the laid-out x
            // values in the drag test step by 2.
            var list = new GameObject("cards").AddComponent<card_sort>();
            list.width = 2;
            // The cards are only made children of the list; card_sort collects them into cards on
            // its first frame.
            for (int i = 0; i < 5; i++) new GameObject("card " + i).transform.parent = list.transform;
            return list;
        }

        /// <summary>
        /// Only the first card's local x is read, because the others follow it at the fixed
        /// spacing.
        /// </summary>
        static float FirstCardX(card_sort list) => list.cards[0].transform.localPosition.x;

        [Fact]
        public void StoreTabsShowTheirPanelAndResetTheirList()
        {
            // The three tab buttons sit at x -3, 0 and 3. Each tab has a card list, a marker
            // object and a label whose colour switches between c_enab and c_disab.
            var tabs = new GameObject("tabs").AddComponent<store_tabs>();
            tabs.position = Button(-3);
            tabs.flags = Button(0);
            tabs.premium = Button(3);
            (tabs.c_po, tabs.c_f, tabs.c_pre) = (Cards().gameObject, Cards().gameObject, Cards().gameObject);
            (tabs.dis_position, tabs.dis_flags, tabs.dis_premium) = (new GameObject(), new GameObject(), new GameObject());
            (tabs.Tposition, tabs.Tflags, tabs.Tpremium) = (Make<TextMesh>(), Make<TextMesh>(), Make<TextMesh>());
            tabs.c_enab = new Color32(255, 255, 255, 255);
            tabs.c_disab = new Color32(90, 90, 90, 255);
            // On the first frame the position tab is the one shown, with its list and marker
            // active and the flags tab's hidden.
            EngineLoop.Frame();
            Assert.True(tabs.c_po.activeSelf && tabs.dis_position.activeSelf);
            Assert.False(tabs.c_f.activeSelf || tabs.dis_flags.activeSelf);

            // Tapping flags makes it the only active tab. Its list and marker turn on and the
            // other lists turn off. Its label takes the enabled colour and the position label the
            // disabled one. Its list is reset so its first card sits at x 0.
            Tap(tabs.flags);
            Assert.True(tabs.c_f.activeSelf && tabs.dis_flags.activeSelf);
            Assert.False(tabs.c_po.activeSelf || tabs.dis_position.activeSelf || tabs.c_pre.activeSelf);
            Assert.Equal((Color)tabs.c_enab, tabs.Tflags.color);
            Assert.Equal((Color)tabs.c_disab, tabs.Tposition.color);
            Assert.Equal(0f, FirstCardX(tabs.c_f.GetComponent<card_sort>()), 4);
        }

        /// <summary>
        /// Builds a store card whose button carries the SpriteRenderer and Animator the card
        /// drives, plus the three state sprites sp_buy, sp_noUsed and sp_active.
        /// </summary>
        static store_cards Card(string id, int cost, store_cards.etype type, float x)
        {
            var card = new GameObject(id).AddComponent<store_cards>();
            (card.id, card.cost, card.type) = (id, cost, type);
            card.button = Button(x);
            card.button.AddComponent<SpriteRenderer>();
            card.button.AddComponent<Animator>();
            card.button_text = Make<TextMesh>();
            (card.sp_buy, card.sp_noUsed, card.sp_active) = (new Sprite(), new Sprite(), new Sprite());
            return card;
        }

        [Fact]
        public void StoreCardsBuySelectAndGiveWay()
        {
            // With 150 coins the first 100-coin card is affordable, but the second will be out of
            // reach after that purchase. The third is already owned because its prefs value is
            // "1".
            mt.money = 150;
            PlayerPrefs.SetString("flags_3", "1");
            var bought = Card("flags_1", 100, store_cards.etype.flags, -3);
            var dear = Card("flags_2", 100, store_cards.etype.flags, 0);
            var owned = Card("flags_3", 500, store_cards.etype.flags, 3);
            // Two frames let every card read its prefs state; an owned card that is not active
            // offers select.
            Frames(2);
            Assert.Equal("select", owned.button_text.text);

            // Buying leaves 150 - 100 = 50 in both mt.money and PlayerPrefs. It sets the card's
            // prefs value to "2", records it as the active flag and writes none as the premium
            // choice.
            Tap(bought.button);
            Assert.Equal(50, mt.money);
            Assert.Equal(50, PlayerPrefs.GetInt("money"));
            Assert.Equal("2", PlayerPrefs.GetString("flags_1"));
            Assert.Equal("flags_1", PlayerPrefs.GetString("active_flags"));
            Assert.Equal("none", PlayerPrefs.GetString("active_premium"));
            Assert.Equal("active", bought.button_text.text);

            // With 50 coins the second 100-coin card cannot be bought, so its button plays the on
            // trigger once and the money stays at 50.
            Tap(dear.button);
            Assert.Equal(new[] { "on" }, dear.button.GetComponent<Animator>().triggers);
            Assert.Equal(50, mt.money);

            // Selecting the owned card makes it active. Two more frames later the earlier active
            // card drops back to "1", shows select and swaps to its unused sprite, so only one
            // flag card is active at a time.
            Tap(owned.button);
            Frames(2);
            Assert.Equal("flags_3", PlayerPrefs.GetString("active_flags"));
            Assert.Equal("active", owned.button_text.text);
            Assert.Equal("select", bought.button_text.text);
            Assert.Equal("1", PlayerPrefs.GetString("flags_1"));
            Assert.Same(bought.sp_noUsed, bought.sp.sprite);
        }

        [Fact]
        public void CardSortLaysOutDragsCoastsAndResets()
        {
            // The drag area is tagged scrol and given a 100 by 4 collider, so presses along the x
            // axis land on it.
            var area = Button(0);
            area.tag = "scrol";
            area.GetComponent<BoxCollider2D>().size = new Vector2(100, 4);
            var list = Cards();
            list.money = Make<TextMesh>();
            list.gift = new GameObject("gift");
            mt.money = 12500;
            // The first frame lays the cards out from x 0.3 in steps of the width 2. It shows
            // 12500 coins as "12 500", with a space between the thousands.
            EngineLoop.Frame();
            Assert.Equal(new[] { 0.3f, 2.3f, 4.3f, 6.3f, 8.3f }, list.cards.Select(c => c.transform.localPosition.x));
            Assert.Equal("12 500", list.money.text);
            Assert.True(list.gift);

            // The first press only records the start point. The next two each move 0.1, so the
            // first card goes to 0.3 - 0.2 = 0.1.
            EngineLoop.Press(Vector3.zero);
            EngineLoop.Frame();
            EngineLoop.Press(new Vector3(-0.1f, 0, 0));
            EngineLoop.Frame();
            EngineLoop.Press(new Vector3(-0.2f, 0, 0));
            EngineLoop.Frame();
            Assert.Equal(0.1f, FirstCardX(list), 4);
            // Dragging to -1 puts the first card at 0.3 - 1 = -0.7, and the jump on to -20 leaves
            // it where it was.
            EngineLoop.Press(new Vector3(-1, 0, 0));
            EngineLoop.Frame();
            Assert.Equal(-0.7f, FirstCardX(list), 4);
            EngineLoop.Press(new Vector3(-20, 0, 0));
            EngineLoop.Frame();
            Assert.Equal(-0.7f, FirstCardX(list), 4);

            // A flick of 0.1 coasts 0.1 + 0.095 + ... + 0.05 and stops short of the limit.
            EngineLoop.Press(new Vector3(-20.1f, 0, 0));
            EngineLoop.Release();
            Frames(100);
            Assert.InRange(FirstCardX(list), -1.56f, -1.49f);

            // Setting reset lays the cards out again from x 0 rather than 0.3, the same place the
            // store tabs reset to.
            list.reset = true;
            EngineLoop.Frame();
            Assert.Equal(0f, FirstCardX(list), 4);
            Assert.Equal(2f, list.cards[1].transform.localPosition.x, 4);

            // Once the gift prefs value is 1, the gift object is destroyed on the next frame;
            // Unity's bool conversion of a destroyed object is false.
            PlayerPrefs.SetInt("gift", 1);
            EngineLoop.Frame();
            Assert.False(list.gift);
        }

        [Fact]
        public void GetMoneyShowsTheCoins()
        {
            // The coin count uses the same spaced format as the card list, 12500 giving "12 500".
            mt.money = 12500;
            var money = Make<get_money>();
            money.money = Make<TextMesh>();
            EngineLoop.Frame();
            Assert.Equal("12 500", money.money.text);
        }

        [Fact]
        public void LobbySkinFollowsTheActivePremiumAgainstAFriend()
        {
            // Three sprites of each kind; premium_3 picks index 2, one below the number in its
            // name.
            var skins = Make<skins_sprites>();
            skins.flags = new[] { new Sprite(), new Sprite(), new Sprite() };
            skins.premium = new[] { new Sprite(), new Sprite(), new Sprite() };
            // Each lobby sprite gets its own random_skins_lobby and one frame to start, so the
            // prefs value at the moment it is made decides its skin.
            SpriteRenderer Lobby()
            {
                var sprite = Make<SpriteRenderer>();
                sprite.gameObject.AddComponent<random_skins_lobby>().spk = skins;
                EngineLoop.Frame();
                return sprite;
            }

            // Against a friend, no active premium or none gives flags[0], and premium_3 gives
            // premium[2].
            mt.vsfriend = true;
            var nothing = Lobby();
            PlayerPrefs.SetString("active_premium", "premium_3");
            var premium = Lobby();
            PlayerPrefs.SetString("active_premium", "none");
            var none = Lobby();
            // The extra 100 frames show the chosen sprites stay as picked.
            Frames(100);
            Assert.Same(skins.flags[0], nothing.sprite);
            Assert.Same(skins.premium[2], premium.sprite);
            Assert.Same(skins.flags[0], none.sprite);

            // When not playing a friend, the sprite is drawn from flags. Only membership is
            // checked because the pick varies.
            mt.vsfriend = false;
            var random = Lobby();
            Frames(300);
            Assert.Contains(random.sprite, skins.flags);
        }

        [Fact]
        public void PlaySoundPlaysOnceAfterItsDelay()
        {
            // Two clips have a 0.3 s delay. By 0.26 s neither has played, and after a further 0.3
            // s both have, in creation order, with the looped one's AudioSource set to loop.
            var once = Make<play_sound>();
            (once.aclip, once.offset_time) = (new AudioClip(), 0.3f);
            var looped = Make<play_sound>();
            (looped.aclip, looped.offset_time, looped.loop) = (new AudioClip(), 0.3f, true);
            mt.sound = true;
            EngineLoop.Run(0.26f);
            Assert.Empty(EngineLoop.Played);
            EngineLoop.Run(0.3f);
            Assert.Equal(new[] { once.aclip, looped.aclip }, EngineLoop.Played);
            Assert.True(looped.GetComponent<AudioSource>().loop);
            Assert.Empty(EngineLoop.Errors);

            EngineLoop.Played.Clear();
            // With sound off the clip still reaches its play step, setting play, but nothing is
            // played.
            mt.sound = false;
            var muted = Make<play_sound>();
            muted.gameObject.AddComponent<AudioSource>();
            muted.aclip = new AudioClip();
            EngineLoop.Run(0.1f);
            Assert.True(muted.play);
            Assert.Empty(EngineLoop.Played);
        }

        [Fact]
        public void OpenSceneLoadsLaterAndReturns()
        {
            // The lobby's button leads to the shop and is marked returned; the shop's button is a
            // return button.
            EngineLoop.Scenes["main_menu"] = () => { };
            EngineLoop.Scenes["lobby"] = () => { var b = Button(0).AddComponent<open_scene>(); (b.scene, b.returned) = ("shop", true); };
            EngineLoop.Scenes["shop"] = () => Button(0).AddComponent<open_scene>().return_button = true;
            // Loads a scene, taps its open_scene button and checks the switch comes between 0.1
            // and 0.2 s later, not at once.
            void TapThe(string scene, string next)
            {
                Application.LoadLevel(scene);
                Frames(2);
                Tap(Object.FindObjectOfType<open_scene>().gameObject);
                EngineLoop.Run(0.1f);
                Assert.Equal(scene, Application.loadedLevelName);
                EngineLoop.Run(0.1f);
                Assert.Equal(next, Application.loadedLevelName);
            }

            // With no back scene recorded the shop returns to main_menu. Leaving the lobby with
            // returned set records lobby in mt.back_scene, so the shop's return then leads back
            // there.
            TapThe("shop", "main_menu");
            TapThe("lobby", "shop");
            Assert.Equal("lobby", mt.back_scene);
            TapThe("shop", "lobby");
        }

        [Fact]
        public void OpenGamePicksTheMode()
        {
            EngineLoop.Scenes["test"] = () => { };
            EngineLoop.Scenes["menu"] = () =>
            {
                // Each button sits at x equal to its mode's enum value and is named after the
                // mode, so GameObject.Find reaches it.
                foreach (var mode in new[] { open_game.game_modes.training, open_game.game_modes.twoplayers, open_game.game_modes.findmatch, open_game.game_modes.friends })
                {
                    var b = Button((int)mode).AddComponent<open_game>();
                    (b.game_mode, b.scene, b.name) = (mode, "test", mode.ToString());
                }
            };
            void Pick(string mode, string scene)
            {
                Application.LoadLevel("menu");
                Frames(2);
                Tap(GameObject.Find(mode));
                EngineLoop.Run(0.3f);
                Assert.Equal(scene, Application.loadedLevelName);
            }

            // Training sets config_game, workout and ai; two players keeps workout but turns ai
            // off.
            Pick("training", "test");
            Assert.True(mt.config_game && mt.workout && mt.ai);
            Pick("twoplayers", "test");
            Assert.True(mt.workout);
            Assert.False(mt.ai);

            // Offline, find match stays on menu and shows an AndroidMessage titled Info without
            // setting findgame.
            mt.offline = true;
            Pick("findmatch", "menu");
            Assert.Equal("Info", Object.FindObjectOfType<AndroidMessage>().title);
            Assert.False(mt.findgame);

            // Online, friends asks GooglePlayRTM for OpenInvitationBoxUI with 1 1. Only a
            // RESULT_OK answer moves to the scene with vsfriend set; otherwise it stays on menu.
            mt.offline = false;
            Pick("friends", "menu");
            Assert.Contains("OpenInvitationBoxUI 1 1", SA_Singleton<GooglePlayRTM>.instance.asked);
            Assert.False(mt.vsfriend);
            GooglePlayRTM.invitationUIResult = AdroidActivityResultCodes.RESULT_OK;
            Pick("friends", "test");
            Assert.True(mt.vsfriend);
        }

        [Fact]
        public void InfoPanelEndsTheMatch()
        {
            EngineLoop.Scenes["main_menu"] = () => { };
            // The panel's button ends a match in progress. It asks to leave the room, loads
            // main_menu, clears the server, start and select flags and zeroes both scores, here 3
            // and 2.
            var panel = Make<info_panel>();
            panel.button = Button(2);
            (mt.isServer, mt.start_game, mt.select, mt.score_blue, mt.score_red) = (true, true, true, 3, 2);
            Tap(panel.button);
            Assert.Equal("main_menu", Application.loadedLevelName);
            Assert.Equal(new[] { "LeaveRoom" }, SA_Singleton<GooglePlayRTM>.instance.asked);
            Assert.False(mt.isServer || mt.start_game || mt.select);
            Assert.Equal(0, mt.score_blue + mt.score_red);
        }
    }
}
