/*
 * Runs parts outside the level flow through the host loop: camera pan and pinch, the UI-time
 * animator and clock, the skinned mesh reorder and the floating sprite label pool. Camera input
 * arrives either as the host's pan, pinch and show commands or as raw touches fed one frame at a
 * time by Frame. Camera reduces the screen text to its single camera line, so the expected strings
 * give position and zoom. Tests that slow Time.timeScale put it back before asserting.
 */
using System.Linq;
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Parts that nothing in the level flow starts: the camera's pinch and pan, the UI-time sprite
    /// animator, the skinned mesh reorder and the floating sprite labels, run through the host's loop.
    /// </summary>
    public class PartsTests
    {
        // ---- Camera: 40 world units tall on 800 px, so 1/20 unit a pixel at zoom 1 ----------------

        static Touch Finger(float x, float y, TouchPhase phase)
        {
            return new Touch { position = new Vector2(x, y), phase = phase };
        }

        /// <summary>One frame of the loop with these touches down.</summary>
        static void Frame(TestGame game, params Touch[] touches)
        {
            // The touches are set first so that the single frame run next reads them.
            Input.SetTouches(touches);
            game.Session.Run(Host.Session.FrameTime);
        }

        /// <summary>The host's camera line after the command.</summary>
        static string Camera(TestGame game, string command)
        {
            // Single throws unless exactly one line starts with "camera: ".
            return game.Do(command).Split('\n').Single(line => line.StartsWith("camera: ")).Trim();
        }

        [Fact]
        public void CameraPansInItsRectangleAndPinchZoomsUntilAFingerLifts()
        {
            var game = TestGame.Start();
            // 480 x 800 px at 1/20 unit a pixel shows 24 x 40 units. The positions in these tests
            // fit a pan limit of 12(1 - 1/zoom) across and 20(1 - 1/zoom) up and down, so at zoom
            // 1 a drag leaves the camera at 0 0.
            Assert.Equal("camera: 0 0 zoom 1", Camera(game, "pan 100 0"));
            Assert.Equal("camera: 0 0 zoom 1.5", Camera(game, "pinch 100"));
            // At zoom 1.5 a pixel is 1/30 unit, so dragging 60 px right and 30 px down moves the
            // camera 2 left and 1 up, against the drag.
            Assert.Equal("camera: -2 1 zoom 1.5", Camera(game, "pan 60 -30"));
            // The finger gap widens from 100 to 200 px, which adds 0.5 zoom and takes it from 1.5
            // to 2.
            Frame(game, Finger(200, 400, TouchPhase.Began), Finger(300, 400, TouchPhase.Began));
            Frame(game, Finger(150, 400, TouchPhase.Moved), Finger(350, 400, TouchPhase.Moved));
            Frame(game, Finger(150, 400, TouchPhase.Stationary), Finger(350, 400, TouchPhase.Ended));
            // The expected x of -1.5 is -2 plus 0.5 unit. At 1/40 unit a pixel that is only the 20
            // px move from 120 to 100, so this first move after the lift must not pan.
            Frame(game, Finger(120, 400, TouchPhase.Moved));
            Frame(game, Finger(100, 400, TouchPhase.Moved));
            Frame(game);
            Assert.Equal("camera: -1.5 1 zoom 2", Camera(game, "show"));
        }

        [Fact]
        public void PinchZoomIsClampedAtBothEnds()
        {
            var game = TestGame.Start();
            // Zoom moves 0.005 per pixel of pinch and is clamped to the range 1 to 2. Here 1000 px
            // stops at 2, and -50 px then gives 1.75.
            Assert.Equal("camera: 0 0 zoom 2", Camera(game, "pinch 1000"));
            Assert.Equal("camera: 0 0 zoom 1.75", Camera(game, "pinch -50"));
            Assert.Equal("camera: 0 0 zoom 1", Camera(game, "pinch -1000"));
        }

        [Fact]
        public void PanStopsAtTheRectangleEdgeWhichWidensWhenZoomedIn()
        {
            var game = TestGame.Start();
            game.Do("pinch 100");
            // At zoom 1.5 the centre stops at 4 and 6.67. Zooming to 2 keeps the centre, and the
            // wider limits of 6 and 10 let the next drag go further.
            Assert.Equal("camera: 4 -6.67 zoom 1.5", Camera(game, "pan -2000 2000"));
            Assert.Equal("camera: 4 -6.67 zoom 2", Camera(game, "pinch 100"));
            Assert.Equal("camera: 6 -10 zoom 2", Camera(game, "pan -2000 2000"));
            Assert.Equal("camera: -6 10 zoom 2", Camera(game, "pan 4000 -4000"));
            Assert.Equal("camera: 0 0 zoom 1", Camera(game, "pinch -1000"));
        }

        [Fact]
        public void AFingerLeftFromAPinchPansAndASecondFingerDownAgainZoomsOnWithoutAJump()
        {
            var game = TestGame.Start();
            Frame(game, Finger(200, 400, TouchPhase.Began), Finger(300, 400, TouchPhase.Began));
            Frame(game, Finger(150, 400, TouchPhase.Moved), Finger(350, 400, TouchPhase.Moved));
            // The first finger lifts while the second moves to 330. The expected 1.33 is the 40 px
            // from 330 to 290 at 1/30 unit a pixel.
            Frame(game, Finger(150, 400, TouchPhase.Ended), Finger(330, 400, TouchPhase.Moved));
            Frame(game, Finger(310, 400, TouchPhase.Moved));
            Frame(game, Finger(290, 400, TouchPhase.Moved));
            Frame(game);
            Assert.Equal("camera: 1.33 0 zoom 1.5", Camera(game, "show"));

            game.Do("pinch -1000");
            Frame(game, Finger(200, 400, TouchPhase.Began), Finger(300, 400, TouchPhase.Began));
            Frame(game, Finger(200, 400, TouchPhase.Stationary), Finger(350, 400, TouchPhase.Moved));
            Frame(game, Finger(200, 400, TouchPhase.Stationary), Finger(350, 400, TouchPhase.Ended));
            // A new finger going down at 300 sets the gap of 100 as a fresh start. 50 px before
            // the lift and 40 px after give 1 + 0.25 + 0.2 = 1.45.
            Frame(game, Finger(200, 400, TouchPhase.Stationary), Finger(300, 400, TouchPhase.Began));
            Frame(game, Finger(200, 400, TouchPhase.Stationary), Finger(340, 400, TouchPhase.Moved));
            Frame(game, Finger(200, 400, TouchPhase.Ended), Finger(340, 400, TouchPhase.Ended));
            Frame(game);
            Assert.Equal("camera: 0 0 zoom 1.45", Camera(game, "show"));
        }

        // ---- UI time ------------------------------------------------------------------------------

        [Fact]
        public void UiSpriteAnimatorPlaysWhileGameTimeIsAlmostStopped()
        {
            var game = TestGame.Start();
            var animator = new GameObject("Spinner").AddComponent<tk2dUISpriteAnimator>();
            animator.ClipFrameCount = 60;
            animator.Play();
            Time.timeScale = 0.0001f;
            game.Session.Run(0.5f);
            // The scale is restored before the asserts so that a failure cannot leave the static
            // clock slowed. A clip time of 0.5 s after a 0.5 s run shows the animator ignores
            // timeScale.
            Time.timeScale = 1f;
            Assert.Equal(0.5f, animator.ClipTimeSeconds, 2);
            Assert.True(animator.Playing);
        }

        [Fact]
        public void UiTimeUndoesTheTimeScaleAndCapsAStallAtAFifteenth()
        {
            var game = TestGame.Start();
            Time.timeScale = 0.5f;
            game.Session.Run(2 * Host.Session.FrameTime);
            // At scale 0.5 the game's deltaTime is half a frame, yet UI time must report a whole
            // FrameTime.
            Assert.Equal(Host.Session.FrameTime, tk2dUITime.deltaTime, 4);
            Time.timeScale = 0.0001f;
            Engine.RunFrame(1f);
            Time.timeScale = 1f;
            // A 1 s stall must come out as 1/15 s of UI time.
            Assert.Equal(1f / 15, tk2dUITime.deltaTime, 4);
        }

        // ---- Skinned mesh reorder -----------------------------------------------------------------

        /// <summary>
        /// Three triangles of mean depth 3, 4 and 1 (first vertex 9, 4, -1; deepest 9, 4, 5), sorted by
        /// a reorder on the mesh's parent in one frame; returns the new index order.
        /// </summary>
        static int[] Reorder(TestGame game, bool inverse)
        {
            var mesh = new Mesh();
            mesh.vertices = new[] { 9f, 0, 0, 4, 4, 4, -1, 5, -1 }.Select(z => new Vector3(0, 0, z)).ToArray();
            mesh.triangles = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
            var root = new GameObject("Skinned");
            root.AddComponent<SkinnedMeshReorder>().Inverse = inverse;
            var body = new GameObject("Body");
            body.transform.parent = root.transform;
            body.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
            game.Session.Run(Host.Session.FrameTime);
            // == uses Unity's null test, so the reorder component, destroyed during the frame,
            // compares equal to null.
            Assert.True(root.GetComponent<SkinnedMeshReorder>() == null);
            return mesh.triangles;
        }

        [Fact]
        public void SkinnedMeshReorderSortsByMeanDepthAndRemovesItself()
        {
            // Ascending mean depths of 1, 3 and 4 put triangle 2 first, then 0, then 1; each
            // triangle keeps its three indices in order.
            Assert.Equal(new[] { 6, 7, 8, 0, 1, 2, 3, 4, 5 }, Reorder(TestGame.Start(), false));
        }

        [Fact]
        public void SkinnedMeshReorderInverseSortsDeepestFirst()
        {
            Assert.Equal(new[] { 3, 4, 5, 0, 1, 2, 6, 7, 8 }, Reorder(TestGame.Start(), true));
        }

        // ---- Floating sprite labels ---------------------------------------------------------------

        /// <summary>Text and sprite of every label on show.</summary>
        static string[] Shown(SpriteLabelPool pool)
        {
            // Each entry is a label's text and the name of the sprite under the same parent.
            // Sorting makes the result independent of the pool's order.
            return pool.GetComponentsInChildren<tk2dTextMesh>().Select(m => m.text + " " + m.transform.parent.GetComponentInChildren<tk2dSprite>().CurrentSpriteName).OrderBy(s => s).ToArray();
        }

        static Transform Label(SpriteLabelPool pool, string text)
        {
            return pool.GetComponentsInChildren<tk2dTextMesh>().Single(m => m.text == text).transform.parent;
        }

        static void Show(SpriteLabelPool pool, string text, float time)
        {
            pool.Show(new GameObject("Anchor"), Vector3.zero, text, "Coin", 1f, 1f, time, TextAnchor.MiddleCenter);
        }

        [Fact]
        public void SpriteLabelsShowTweenAndGoBackToThePoolAfterTheirTime()
        {
            var game = TestGame.Start();
            var pool = MainModel.Instance.SpriteLabels;
            var anchor = new GameObject("Anchor");
            anchor.transform.position = new Vector3(1, 2, 0);
            pool.Show(anchor, new Vector3(1, 0, 0), "Grow", "Coin", 0.5f, 1.5f, 1f, TextAnchor.MiddleCenter);
            pool.Show(anchor, "Rise", "Gem", Vector3.zero, new Vector3(0, 3, 0), 1f, 2f, TextAnchor.MiddleLeft);
            pool.ShowScore(anchor, Vector3.zero, 400);
            game.Session.Run(0.25f);
            Assert.Equal(new[] { "+400 Star Middle Left", "Grow Coin", "Rise Gem" }, Shown(pool));
            // Grow sits at the anchor (1, 2, 0) plus its offset (1, 0, 0).
            Assert.Equal(new Vector3(2, 2, 0), Label(pool, "Grow").localPosition);
            Assert.Equal(1f, Label(pool, "Grow").localScale.x, 2);
            Assert.InRange(Label(pool, "Rise").localPosition.y, 2.3f, 2.5f);
            Assert.True(Label(pool, "+400").localScale.x > 0.5f);
            // Lifetimes are checked by elapsed time. At 1.15 s Grow (1 s) is gone, at 1.65 s the
            // score label is gone, and at 2.15 s Rise is gone too.
            game.Session.Run(0.9f);
            Assert.Equal(new[] { "+400 Star Middle Left", "Rise Gem" }, Shown(pool));
            game.Session.Run(0.5f);
            Assert.Equal(new[] { "Rise Gem" }, Shown(pool));
            game.Session.Run(0.5f);
            Assert.Empty(Shown(pool));
        }

        [Fact]
        public void SpriteLabelPoolDropsARequestWhenAllAreInUseAndHideAllFreesThemAtOnce()
        {
            var game = TestGame.Start();
            var pool = MainModel.Instance.SpriteLabels;
            // Asks for one label more than the pool holds; the last request, with index
            // InstanceCount, is the one expected to be dropped.
            for (int i = 0; i <= pool.InstanceCount; i++)
                Show(pool, "L" + i, 5f);
            game.Session.Run(0.1f);
            Assert.Equal(pool.InstanceCount, Shown(pool).Length);
            Assert.DoesNotContain("L" + pool.InstanceCount + " Coin", Shown(pool));
            // HideAll frees every label without running a frame, so the pool can fill to
            // InstanceCount again at once.
            pool.HideAll();
            Assert.Empty(Shown(pool));
            for (int i = 0; i < pool.InstanceCount; i++)
                Show(pool, "M" + i, 5f);
            Assert.Equal(pool.InstanceCount, Shown(pool).Length);
        }

        [Fact]
        public void SpriteLabelPoolNeverHandsOutOneLabelTwice()
        {
            var game = TestGame.Start();
            var pool = MainModel.Instance.SpriteLabels;
            Show(pool, "Old", 0.5f);
            pool.HideAll();
            Show(pool, "New", 2f);
            // After 1 s, past Old's 0.5 s lifetime, New must still be shown, so Old's timer must
            // not end whatever label shows next.
            game.Session.Run(1f);
            Assert.Equal(new[] { "New Coin" }, Shown(pool));
            for (int i = 0; i < pool.InstanceCount; i++)
                Show(pool, "M" + i, 5f);
            // Filling the rest drops one request, and New must remain shown, so its label was not
            // handed out a second time.
            Assert.Equal(pool.InstanceCount, Shown(pool).Length);
            Assert.Contains("New Coin", Shown(pool));
        }
    }
}
