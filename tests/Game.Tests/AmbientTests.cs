/*
 * Each test puts one ambient behaviour on a bare object, advances the engine with Host.Frame or
 * Host.Run, and then checks the object's alpha, rotation, position or animator. The expected
 * values are worked out from the configured numbers, such as speed times time or distance over
 * speed. Being in one xUnit collection keeps these tests from running in parallel with the others
 * in it. That matters because they change shared engine state such as Time.timeScale and the
 * Random seed.
 */
using game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The scenes' ambient motion and animation behaviours, each on an object as a scene holds it, over frames.
    [Collection("engine")]
    public class AmbientTests : EngineTest
    {
        /// <summary>
        /// Rotations are compared by where each one sends X or Z, using Vector3's tolerant ==, so
        /// small float noise in the quaternions does not fail a test.
        /// </summary>
        private static readonly Vector3 X = new Vector3(1, 0, 0), Z = new Vector3(0, 0, 1);

        [Fact]
        public void AlphaBlinker_FadesToMinAndBackEachCycle_EvenWhilePaused()
        {
            var glow = new GameObject("Glow", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            glow.gameObject.AddComponent<AlphaBlinker>(); // 1 to 0.2 in 4 s
            // Scaled time is frozen from here on, so the fades asserted below show the blinker
            // moving on a clock that ignores the time scale.
            Time.timeScale = 0f;
            Host.Frame();
            // Two seconds is half of the 4 s fade, so alpha is 1 - 0.8 × 0.5 = 0.6. Two more
            // seconds reach 0.2, and two after that climb back to 0.6.
            Host.Run(2f);
            Assert.InRange(glow.color.a, 0.59f, 0.61f);
            Host.Run(2f);
            Assert.InRange(glow.color.a, 0.2f, 0.21f);
            Host.Run(2f);
            Assert.InRange(glow.color.a, 0.59f, 0.61f);

            // A random start rises first, from between the limits, and turns at the top.
            var panel = new GameObject("Panel", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            panel.gameObject.AddComponent<AlphaBlinker>().randomStartAlpha = true;
            Host.Frame();
            float start = panel.alpha, peak = start;
            // Each pass reads alpha and then steps a frame. The loop ends at the first frame where
            // alpha falls below the highest value seen, or after 500 frames, so peak is the top of
            // the first rise.
            for (var i = 0; i < 500 && panel.alpha >= peak; i++, Host.Frame())
                peak = panel.alpha;
            Assert.True(start >= 0.2f && peak > 0.99f);
        }

        [Fact]
        public void Rotetor_SpinsAboutZAtItsSpeed()
        {
            var wings = new GameObject("Wings").AddComponent<Rotetor>();
            wings.speed = 30f;
            Host.Run(2f);
            // At 30 degrees per second, 2 s turns X by 60 degrees about Z.
            Assert.True(wings.transform.localRotation * X == Quaternion.Euler(0, 0, 60f) * X);
        }

        [Fact]
        public void AnimationDirectorZControl_DepthFollowsHeight_ModelTurnsToItsWay()
        {
            var dragon = new GameObject("Dragon").AddComponent<AnimationDirectorZControl>();
            dragon.ModelTransform = new GameObject("model").transform;
            dragon.ModelTransform.SetParent(dragon.transform);
            var tilt = Quaternion.Euler(0, -90, 35.7f);
            void Fly(Vector3 step)
            {
                for (var i = 0; i < 5; i++)
                {
                    // The step carries no depth, so the z asserted below must come from the
                    // component itself.
                    dragon.transform.position += step;
                    Host.Frame();
                }
            }
            Fly(new Vector3(0.1f, 0.2f));
            // Five steps of 0.2 raise y to 1, so z must be 1 × PlaneAngle, to four decimals.
            Assert.Equal(1f * CommonIncludes.PlaneAngle, dragon.transform.position.z, 4);
            Fly(new Vector3(0.1f, 0));
            // Moving right, the model takes the tilt; moving left, it takes the same tilt turned
            // half way round Y.
            Assert.True(dragon.ModelTransform.rotation * Z == tilt * Z);
            Fly(new Vector3(-0.1f, 0));
            Assert.True(dragon.ModelTransform.rotation * Z == tilt * Quaternion.Euler(0, 180, 0) * Z);
        }

        [Fact]
        public void ParallaxController_ScrubsItsAnimationByTheCursor()
        {
            var animator = new GameObject("Background", typeof(Animator)).GetComponent<Animator>();
            animator.gameObject.AddComponent<ParallaxController>();
            Host.SetMousePosition(new Vector3(Screen.width / 4f, 300));
            Host.Frame();
            // A cursor at a quarter of the screen width scrubs the animation to a quarter of its
            // length.
            Assert.Equal(0.25f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 4);
            Assert.True(animator.HasState(0, Animator.StringToHash("Parallax")));
            Host.SetMousePosition(new Vector3(Screen.width + 100, 300)); // past the right edge: just before the loop's end
            Host.Frame();
            // This is compared exactly, with no precision argument, so the clamp must give this
            // float and not 1.
            Assert.Equal(0.9999999f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        }

        [Fact]
        public void CameraShake_MovesAroundForItsTime_ThenRestsWhereItWas()
        {
            var camera = new GameObject("Camera").AddComponent<CameraShakeBehavior>();
            camera.Magnitude = 0.5f;
            camera.transform.localPosition = new Vector3(1, 2, -10);
            // The frame before Shake runs the camera once while it is still at rest.
            Host.Frame();
            camera.Shake(0.5f);
            Host.Run(0.2f);
            var p = camera.transform.localPosition;
            // Mid-shake, the offset stays within Magnitude 0.5 on x and y, and z is left at -10.
            Assert.True(p != new Vector3(1, 2, -10) && Mathf.Abs(p.x - 1) <= 0.5f && Mathf.Abs(p.y - 2) <= 0.5f && p.z == -10f);
            // Shaken again before the end, it still comes to rest where it was.
            camera.Shake(0.5f);
            // 0.6 s outlasts the second 0.5 s shake. The resting point must be the original one,
            // not wherever the camera was when the second shake began.
            Host.Run(0.6f);
            Assert.True(camera.transform.localPosition == new Vector3(1, 2, -10));
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 0.05f, actual.ToString());
        }

        [Fact]
        public void MoveCurves_ArcAndLine_ReachTheirEndInDistanceOverSpeed()
        {
            // A Rotetor with zero speed serves only as a MonoBehaviour to run the coroutines on.
            var runner = new GameObject("Runner").AddComponent<Rotetor>();
            runner.speed = 0f;
            var ball = new GameObject("Ball").transform;
            // The ball starts at the origin, so the distance is 10; at speed 5 that takes 2 s.
            runner.StartCoroutine(MoveCurves.Parabola(ball, new Vector3(10, 0, 0), 5f)); // 2 s
            Host.Run(1f);
            // Halfway the arc is lifted a quarter of the distance along the tilted up.
            Near(new Vector3(5, 0, 0) + new Vector3(0, 0.8120834f, -0.5835414f) * 2.5f, ball.position);
            Host.Run(1.1f);
            Assert.True(ball.position == new Vector3(10, 0, 0));
            // From (10, 0, 0) the distance is 4 at speed 2. Halfway is (10, 2, 0) after 1 s, and
            // the extra 0.1 s lets it land exactly on the end.
            runner.StartCoroutine(MoveCurves.Line(ball, new Vector3(10, 4, 0), 2f)); // 2 s
            Host.Run(1f);
            Near(new Vector3(10, 2, 0), ball.position);
            Host.Run(1.1f);
            Assert.True(ball.position == new Vector3(10, 4, 0));
        }

        private class Entered : StateMachineBehaviour
        {
            public int Count;
            /// <summary>
            /// Counts every entry into the state it is attached to.
            /// </summary>
            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) => Count++;
        }

        [Fact]
        public void Animator_MovesOnToARandomNextState_ByItsWeights()
        {
            // idle leaves through transition 1 into pick, which goes on to look (1) or scratch (2), weighted 1 : 3;
            // both lead back to idle. Each state lasts 1 s.
            Random.InitState(7);
            // The fixed seed set above makes the random picks, and so the counts, the same on
            // every run.
            var animator = new GameObject("Sheep", typeof(Animator)).GetComponent<Animator>();
            animator.AddBehaviour("idle", ScriptableObject.CreateInstance<StartRandomSetting>());
            var pick = ScriptableObject.CreateInstance<RandomNextAnimation>();
            pick.TransitionProbabilities.AddRange(new[] { 1f, 3f });
            animator.AddBehaviour("pick", Object.Instantiate(pick)); // the animator's own copy, woken with its weights
            Entered look = ScriptableObject.CreateInstance<Entered>(), scratch = ScriptableObject.CreateInstance<Entered>();
            animator.AddBehaviour("look", look);
            animator.AddBehaviour("scratch", scratch);
            foreach (var (from, to, index) in new[] { ("idle", "pick", 1), ("pick", "look", 1), ("pick", "scratch", 2), ("look", "idle", 1), ("scratch", "idle", 2) })
                animator.AddTransition(from, to, "transitionIndex", index);
            animator.Play("idle");
            // This is read right after Play, before any frame has run.
            var speed = animator.GetFloat("speed");
            // 150 s runs in 0.05 s steps. Each round of idle, pick and then look or scratch takes
            // 3 s, so there are 50 rounds.
            Host.Run(150f, 0.05f);
            Assert.Equal(50, look.Count + scratch.Count);
            // Weights of 1 : 3 give about 12.5 looks and 37.5 scratches out of 50; the bounds
            // leave room for chance.
            Assert.True(look.Count > 5 && scratch.Count > 2 * look.Count);
            Assert.InRange(speed, 0.9f, 1.2f);
            Assert.Equal(speed, animator.GetFloat("speed")); // one speed for this sheep, each time idle starts
        }
    }
}
