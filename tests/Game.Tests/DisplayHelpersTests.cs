/*
 * Checks the small display components one at a time. Each test builds the objects a scene would
 * give the component and steps EngineLoop one or more frames. It then reads back the camera size,
 * transform, sorting value or text the component wrote. Several cases use a Fixed flag, and the
 * tests expect a Fixed object to be left where it is.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The display helpers, each run by EngineLoop on the objects its scene would give it.
    public class DisplayHelpersTests : GameTest
    {
        [Fact]
        public void CameraSizeFollowsTheAspectBand()
        {
            var cam = MainCamera();
            var size = cam.gameObject.AddComponent<camera_size>();
            size.mult = 2;
            // 1920x1080 falls in the aspect band that uses p1 and 1024x768 in the one that uses
            // p4. The size is mult times the aspect ratio times that factor, e.g. 2 × 1.778 × p1.
            Screen.SetResolution(1920, 1080, true);
            EngineLoop.Frame();
            Assert.Equal(2 * (1920f / 1080) * size.p1, cam.orthographicSize, 4);
            Screen.SetResolution(1024, 768, true);
            EngineLoop.Frame();
            Assert.Equal(2 * (1024f / 768) * size.p4, cam.orthographicSize, 4);
        }

        [Fact]
        public void DialogueBreaksTheTextAndScalesWithTheCamera()
        {
            var cam = MainCamera();
            var dialog = Make<dialogue>();
            dialog.text = Make<TextMesh>();
            dialog.yes_text = Make<TextMesh>();
            dialog.no_text = Make<TextMesh>();

            // Fifty characters break into lines of at most 22: 22, 22, then the remaining 6.
            dialog.set(new string('a', 50), "Yes", "No");
            Assert.Equal(new string('a', 22) + "\n" + new string('a', 22) + "\n" + new string('a', 6), dialog.text.text);
            Assert.Equal("Yes", dialog.yes_text.text);
            Assert.Equal("No", dialog.no_text.text);

            // An orthographic size of 10 gives the dialogue x and y scale 2, while z stays 1.
            cam.orthographicSize = 10;
            EngineLoop.Frame();
            Assert.Equal(2f, dialog.transform.localScale.x, 4);
            Assert.Equal(2f, dialog.transform.localScale.y, 4);
            Assert.Equal(1f, dialog.transform.localScale.z, 4);
        }

        [Fact]
        public void FixedPositionKeepsTheOffsetAndPullsTowardTheCentre()
        {
            var parent = new GameObject("parent");
            parent.transform.position = new Vector3(1, 2, 0);
            var left = Make<fixed_postion>();
            var right = Make<fixed_postion>();
            var still = Make<fixed_postion>();
            foreach (var (f, x) in new[] { (left, -5f), (right, 3f), (still, 3f) })
            {
                f.transform.parent = parent.transform;
                f.transform.localPosition = new Vector3(x, 1, 0);
                f.mul = 0.1f;
            }
            still.Fixed = true;

            // The first frame runs before the parent moves one unit right, and the second runs
            // after it.
            EngineLoop.Frame();
            parent.transform.position = new Vector3(2, 2, 0);
            EngineLoop.Frame();
            // Left sits at world x -3 after the move and right at 5. Each is pulled toward x = 0
            // by mul times its distance: -3 + 0.3 = -2.7 and 5 - 0.5 = 4.5. The Fixed one stays at
            // 5.
            Assert.Equal(-3f + 0.3f, left.transform.position.x, 4);
            Assert.Equal(5f - 0.5f, right.transform.position.x, 4);
            Assert.Equal(5f, still.transform.position.x, 4);
            // y is untouched: parent y 2 plus local y 1.
            Assert.Equal(3f, right.transform.position.y, 4);
        }

        [Fact]
        public void NoRotateTiltsFourDegreesPerUnitFromTheCentre()
        {
            // Worked example from the expected angles: at x 2 the tilt is -8 degrees (read back as
            // 352) and at x -2 it is +8. That is four degrees per unit against the sign of x. The
            // 30 degree start rotation is replaced, and the Fixed one ends at 0.
            var right = Make<no_rotate>(2, 1);
            var left = Make<no_rotate>(-2, 1);
            var still = Make<no_rotate>(2, 1);
            still.Fixed = true;
            foreach (var r in new[] { right, left, still }) r.transform.rotation = Quaternion.Euler(0, 0, 30);

            EngineLoop.Frame();
            Assert.Equal(360 - 8f, right.transform.rotation.eulerAngles.z, 3);
            Assert.Equal(8f, left.transform.rotation.eulerAngles.z, 3);
            Assert.Equal(0f, still.transform.rotation.eulerAngles.z, 3);
        }

        [Fact]
        public void SortingOrderIsScreenWidthLessScreenY()
        {
            MainCamera();
            var order = Make<order_layer_id>(0, 1);
            var sprite = order.gameObject.AddComponent<SpriteRenderer>();
            EngineLoop.Frame();
            // 1280 is the screen width and 432 the object's screen y, so the sorting order is 848.
            Assert.Equal(1280 - 432, sprite.sortingOrder);
        }

        [Fact]
        public void Text3dSetsTheSortingLayer()
        {
            var mesh = Make<TextMesh>();
            var text = mesh.gameObject.AddComponent<text3d>();
            text.layer = "UI";
            EngineLoop.Frame();
            Assert.Equal("UI", mesh.GetComponent<Renderer>().sortingLayerName);
        }

        [Fact]
        public void TimeDestrRemovesTheObjectAfterItsTime()
        {
            var timed = Make<time_destr>();
            timed.time = 0.5f;
            // 0.46 s is still short of the 0.5 s lifetime; the next 0.1 s passes it.
            EngineLoop.Run(0.46f);
            // Unity's bool conversion of an object turns false once it is destroyed, so this
            // asserts the object still exists.
            Assert.True(timed.gameObject);
            EngineLoop.Run(0.1f);
            Assert.False(timed.gameObject);
            // The destroyed object is also gone from name lookup.
            Assert.Null(GameObject.Find("time_destr"));
        }

        [Fact]
        public void LabelReadsTheFirstChildTextAndWritesAll()
        {
            var label = Make<SA_Label>();
            // With no child text meshes the label reads as empty.
            Assert.Equal("", label.text);
            var first = Make<TextMesh>();
            var second = Make<TextMesh>();
            first.transform.parent = label.transform;
            second.transform.parent = label.transform;
            first.text = "one";
            // Reading takes only the first child's text, while writing sets every child's.
            Assert.Equal("one", label.text);
            label.text = "both";
            Assert.Equal("both", first.text);
            Assert.Equal("both", second.text);
        }

        [Fact]
        public void StatusBarTextGoesToTheBarInTheScene()
        {
            // The static setter is dropped while no bar is in the scene, so the read gives back
            // empty.
            SA_StatusBar.text = "lost";
            Assert.Equal("", SA_StatusBar.text);
            var bar = Make<SA_StatusBar>();
            bar.title = Make<TextMesh>();
            bar.shadow = Make<TextMesh>();
            // One static set reaches both the title and its shadow, and reads back the same.
            SA_StatusBar.text = "Online";
            Assert.Equal("Online", bar.title.text);
            Assert.Equal("Online", bar.shadow.text);
            Assert.Equal("Online", SA_StatusBar.text);
        }

        [Fact]
        public void TextureGivesEachRendererItsOwnMaterial()
        {
            var shared = new Material { mainTexture = new Texture2D(1, 1) };
            var plain = Make<Renderer>();
            plain.material = shared;
            var textured = new GameObject("textured");
            textured.AddComponent<Renderer>().material = shared;
            var script = textured.AddComponent<SA_Texture>();

            var other = new Texture2D(2, 2);
            // Setting the texture must leave the other renderer, which shared the material, on its
            // old texture.
            script.texture = other;
            Assert.Same(other, script.texture);
            Assert.NotSame(other, plain.material.mainTexture);
        }

        [Fact]
        public void ScreenPlacementLandsOnTheCameraMapping()
        {
            MainCamera();
            var target = new GameObject("target");
            // The expected numbers imply 72 pixels per unit on a 1280x720 screen. The upper-left
            // corner is then 640/72 (written 1280/144) to the left and 360/72 = 5 up.
            target.ScreenPlacement(ScreenPosition.UpperLeft);
            AssertAt(target, -1280 / 144f, 5);
            target.transform.ScreenPlacement(ScreenPosition.Middle);
            AssertAt(target, 0, 0);
            // The offset is in pixels and points inward from the corner. That gives 640 - 128 =
            // 512 px right of centre and 360 - 72 = 288 px below it, i.e. 512/72 and -4 units.
            target.ScreenPlacement(ScreenPosition.LowerRight, new Vector2(128, 72));
            AssertAt(target, 512 / 72f, -4);
        }

        /// <summary>
        /// Checks the world position to three decimals and always expects z to be 0.
        /// </summary>
        static void AssertAt(GameObject go, float x, float y)
        {
            Assert.Equal(x, go.transform.position.x, 3);
            Assert.Equal(y, go.transform.position.y, 3);
            Assert.Equal(0f, go.transform.position.z, 3);
        }
    }
}
