/*
 * Each test registers a "tutorial1" builder that creates a tutorial component wired with test
 * animators, buttons, an info panel and a clip, then loads that scene. Every load, including a
 * replay, stores the new instance in level. Tests then step frames to follow the tutorial's timed
 * sequence: the hint animation, the info panel text, the reaction to a goal or foul, the fade out
 * and the scene change. Static state such as the GameSettings flags and tutorial.isOpenGame is set
 * before Load because start-up reads it. The shot and goal are simulated by calling Kick and GOAL
 * or by toggling the simulator's isPlay flag.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The tutorial levels. The shot and goal scripts are not among the game's files, so the tests call tutorial's Kick and
    // GOAL and set the simulation's playing flag as they would.
    public class TutorialTests : GameTest
    {
        /// <summary>
        /// Holds the most recently built tutorial, so a reload replaces it and NotSame can tell a
        /// replay from the old instance.
        /// </summary>
        tutorial level;

        public TutorialTests()
        {
            MainCamera(kept: true);
            // Both destination scenes build nothing, so loading them only changes loadedLevelName.
            EngineLoop.Scenes["tutorial2"] = EngineLoop.Scenes["game"] = () => { };
        }

        static tutorial Level(tutorial.eType type)
        {
            var tut = new GameObject("tutorial").AddComponent<tutorial>();
            tut.type = type;
            tut.mball = new GameObject("ball");
            tut.mball.transform.position = new Vector3(0, 2, 0);
            (tut.shootStartPoint, tut.secondShootPoint) = (Button(0, -2), Button(2, -2));
            (tut.anim, tut.anim2) = (Make<Animator>(), Make<Animator>());
            (tut.vorota, tut.animGoal, tut.animFoul, tut.fade) = (Make<Animator>(), Make<Animator>(), Make<Animator>(), Make<Animator>());
            tut.clip = new AudioClip();
            (tut.nameNextScene, tut.nameGameScene, tut.tutorialTextID) = ("tutorial2", "game", "tutorial_" + type);
            tut.buttons = new GameObject("buttons");
            // The buttons start hidden; after a goal they appear only on the last tutorial.
            tut.buttons.SetActive(false);
            tut.skipBtn = Button(4, 4);
            tut.backButton = Button(-4, 4).AddComponent<open_scene>();
            tut.infoPanel = Make<GameInfoPanel>();
            tut.infoPanel.text = Make<TextMesh>();
            // The panel starts inactive, so the tests can see the tutorial switch it on.
            tut.infoPanel.gameObject.SetActive(false);
            return tut;
        }

        void Load(tutorial.eType type)
        {
            // The builder is registered again on every Load so that it captures this type; every
            // reload of tutorial1 then rebuilds the same kind of level.
            EngineLoop.Scenes["tutorial1"] = () => level = Level(type);
            Application.LoadLevel("tutorial1");
            // Two frames are enough for the load and the tutorial's start-up to run.
            Frames(2);
        }

        [Theory]
        [InlineData(tutorial.eType.one, "oneshoot")]
        [InlineData(tutorial.eType.board, "boardshoot")]
        [InlineData(tutorial.eType.slice, "double")]
        [InlineData(tutorial.eType.mega, "mega")]
        [InlineData(tutorial.eType.slow, "oneshoot")]
        public void StartShowsTheLevelsHintAndText(tutorial.eType type, string hint)
        {
            (GameSettings.kick, GameSettings.findVel, GameSettings.motion) = (true, true, true);
            // All three flags are set to true first, so the assertion that follows proves start-up
            // cleared them.
            Load(type);
            Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
            Assert.False(GameSettings.kick || GameSettings.findVel || GameSettings.motion);
            Assert.Equal(GameSettings.eplayer.player1, GameSettings.player);
            Assert.Same(level, GameSettings.tutr);
            Assert.Equal(new[] { hint }, level.anim.triggers);
            // The hint is placed at shootStartPoint, which Button(0, -2) puts at y = -2, and it is
            // turned to 270 degrees about z.
            Assert.Equal(-2f, level.anim.transform.position.y);
            Assert.Equal(270f, level.anim.transform.rotation.eulerAngles.z, 3);
            Assert.False(level.anim2.gameObject.activeSelf);
            Frames(50);
            // After 50 frames only the slice level has activated its second hint, and by then the
            // info panel shows the localized text; 151 frames later the panel has closed again.
            Assert.Equal(type == tutorial.eType.slice, level.anim2.gameObject.activeSelf);
            Assert.True(level.infoPanel.gameObject.activeSelf);
            Assert.Equal(Localization.get("tutorial_" + type), level.infoPanel.text.text);
            Frames(151);
            Assert.False(level.infoPanel.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(false, false, "tutorial2")]
        [InlineData(true, false, "game")]
        [InlineData(false, true, "tutorial1")]
        public void TheRightShotAndAGoalGoOn(bool openGame, bool last, string scene)
        {
            tutorial.isOpenGame = openGame;
            Load(tutorial.eType.one);
            level.isEndTutiorial = last;
            // isNormal marks the kick as the right shot, so Kick does not foul and the following
            // GOAL counts.
            level.isNormal = true;
            level.Kick();
            level.GOAL();
            Assert.False(level.fail);
            Assert.Equal(new[] { "on" }, level.vorota.triggers);
            Assert.Equal(new[] { "on" }, level.animGoal.triggers);
            Assert.Equal(new[] { level.clip }, EngineLoop.Played);
            // The fade is triggered between 148 and 152 frames after the goal, and the scene
            // changes between 45 and 51 frames after that.
            Frames(147);
            Assert.Empty(level.fade.triggers);
            Frames(5);
            Assert.Equal(new[] { "out" }, level.fade.triggers);
            Frames(45);
            Assert.Equal("tutorial1", Application.loadedLevelName);
            Frames(6);
            // When the game is not open and this is not the last level, the tutorial goes on to
            // nameNextScene (tutorial2). With isOpenGame it goes to nameGameScene (game). On the
            // last level it stays and shows the buttons.
            Assert.Equal(scene, Application.loadedLevelName);
            Assert.Equal(last, level.buttons.activeSelf);
        }

        [Fact]
        public void AWrongShotFoulsAndReplaysTheLevel()
        {
            Load(tutorial.eType.board);
            var first = level;
            first.nameGameScene = "champ_game";
            // The board level does not set isNormal, so its kick counts as the wrong shot and
            // fouls at once.
            first.Kick();
            Assert.True(first.fail);
            Assert.Equal(new[] { "on" }, first.animFoul.triggers);
            Frames(51);
            Assert.True(first.infoPanel.gameObject.activeSelf);
            first.GOAL();
            // A goal after a foul triggers nothing.
            Assert.Empty(first.animGoal.triggers);
            Frames(200);
            Assert.Equal(new[] { "out" }, first.fade.triggers);
            Frames(52);
            Assert.NotSame(first, level);
            // The replay reloads tutorial1 and builds a fresh instance. That instance reports
            // champ_game for all three fields, so the game scene set on the failed level carries
            // over to the replay, where it also becomes the next scene and the back button's
            // target.
            Assert.Equal(("tutorial1", "champ_game", "champ_game", "champ_game"), (Application.loadedLevelName, level.nameGameScene, level.nameNextScene, level.backButton.scene));
        }

        [Fact]
        public void PiecesStoppingWithoutAGoalFoul()
        {
            Load(tutorial.eType.one);
            // Setting isPlay stands in for pieces in motion; on the next frame the tutorial sets
            // GameSettings.motion.
            Simulation.Simulator.Instance.isPlay = true;
            EngineLoop.Frame();
            Assert.True(GameSettings.motion);
            Assert.False(level.fail);
            // Once the pieces stop with no goal recorded, the tutorial fouls on the next frame.
            Simulation.Simulator.Instance.isPlay = false;
            EngineLoop.Frame();
            Assert.True(level.fail);
            Assert.Equal(new[] { "on" }, level.animFoul.triggers);
        }

        [Fact]
        public void ReleasesReplayTheHintAndSkipGoesOn()
        {
            Load(tutorial.eType.board);
            EngineLoop.Press(new Vector3(3, 0, 0));
            EngineLoop.Frame();
            // A press hides the hint.
            Assert.False(level.anim.gameObject.activeSelf);
            EngineLoop.Release();
            // After a release the hint comes back between 101 and 102 frames later and replays its
            // trigger.
            Frames(100);
            Assert.False(level.anim.gameObject.activeSelf);
            Frames(2);
            Assert.True(level.anim.gameObject.activeSelf);
            Assert.Equal(new[] { "boardshoot", "boardshoot" }, level.anim.triggers);

            EngineLoop.Press(new Vector3(3, 0, 0));
            EngineLoop.Frame();
            EngineLoop.Release();
            Frames(50);
            EngineLoop.Press(new Vector3(3, 0, 0));
            Frames(120);
            // Pressing again within the delay restarts the wait, so the hint stays hidden for as
            // long as the press lasts.
            Assert.False(level.anim.gameObject.activeSelf);
            EngineLoop.Release();
            EngineLoop.Frame();

            Tap(level.skipBtn);
            // Skip leaves for nameNextScene.
            Assert.Equal("tutorial2", Application.loadedLevelName);
        }
    }
}
