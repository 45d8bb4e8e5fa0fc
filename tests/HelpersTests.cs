/*
 * Covers small helpers used across the game: the streaming-assets config reader, the per-frame
 * copy of time and touches, the components helper that switches a character's parts on and off and
 * tracks facing, circle-against-collider coverage for circle, box and polygon colliders, and
 * extension methods on enums, transforms, vectors, components, animators, buttons, renderers and
 * particle systems. Each test builds its own objects on the scene SceneTest empties, sets private
 * fields by reflection where needed and advances time through RunFrames. ReadConfig resets
 * ConfigFile's cached static between reads so each call parses the file anew.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dorretix.Tests
{
    /// <summary>
    /// Adds nothing; it gives the tests a BaseComponentsHelper subclass they can add as a
    /// component.
    /// </summary>
    public class PlayerComponentsHelper : BaseComponentsHelper
    {
    }

    public class HelpersTests : SceneTest
    {
        /// <summary>
        /// Three values, so Next and Previous can be checked wrapping past both ends.
        /// </summary>
        private enum Phase
        {
            First,
            Second,
            Third
        }

        /// <summary>
        /// Writes the given lines to config.txt under streaming assets, or leaves no file at all
        /// for null, clears ConfigFile's cached instance so the next access loads again, reads both
        /// settings and deletes the file so no later test sees it.
        /// </summary>
        private static (string, bool) ReadConfig(params string[] lines)
        {
            string path = Path.Combine(Application.streamingAssetsPath, "config.txt");
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.Delete(path);
            if (lines != null)
            {
                File.WriteAllLines(path, lines);
            }
            // A fresh start of the game, as Unity's domain reload clears statics.
            typeof(ConfigFile).GetField("m_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // The tuple is built left to right, so reading the environment is the first access
            // after the reset.
            var result = (ConfigFile.AnalyticsEnvironment, ConfigFile.IsFeedbackActive());
            File.Delete(path);
            return result;
        }

        [Fact]
        public void ConfigFileReadsTheAnalyticsEnvironment()
        {
            // Commented and malformed lines are skipped, spaces around key and value are trimmed,
            // the key matches regardless of case and the last matching line wins: Staging and a=b
            // are overridden by Production, and feedback reports active.
            Assert.Equal(("Production", true), ReadConfig("# AnalyticsEnvironment=Commented", "AnalyticsEnvironment = Staging",
                "not a setting", "AnalyticsEnvironment=a=b", "analyticsenvironment = Production"));
            // The final empty value overrides Off and leaves the environment null with feedback
            // off, the same result as having no file at all.
            Assert.Equal((null, false), ReadConfig("AnalyticsEnvironment=Off", "AnalyticsEnvironment = "));
            Assert.Equal((null, false), ReadConfig(null));
        }

        [Fact]
        public void TimeAndTouchesAreCopiedEachFrame()
        {
            new GameObject("Time").AddComponent<TimeManager>();
            var touches = new GameObject("Touch").AddComponent<TouchInputHelper>();
            // Ten touches, each fingerId equal to its index, so the copied array can be checked
            // position by position.
            var screen = new Touch[10];
            for (int i = 0; i < screen.Length; i++)
            {
                screen[i].fingerId = i;
            }
            Input.SetTouches(screen);
            RunFrames(2, 0.25f);
            // Two frames of 0.25 s: both delta times are 0.25 and both clocks reach 0.5, scaled
            // and unscaled alike since nothing changes the time scale.
            Assert.Equal((0.25f, 0.25f, 0.5f, 0.5f), (Utils.DeltaTime, Utils.UnscaledDeltaTime, Utils.Time, Utils.UnscaledTime));
            // Only eight of the ten touches are copied, in order, so index 7 still holds finger 7.
            Assert.Equal(8, touches.TouchCount);
            Assert.Equal(7, touches.Touches[7].fingerId);

            // A single touch on the next frame replaces the earlier set rather than adding to it.
            Input.SetTouches(new Touch { fingerId = 3 });
            RunFrames(1);
            Assert.Equal(1, touches.TouchCount);
            Assert.Equal(3, touches.Touches[0].fingerId);
        }

        /// <summary>
        /// Builds the player inactive so every helper field is wired by reflection before it wakes.
        /// The animator starts in UnscaledTime so Enable(false) can be seen resetting it to Normal;
        /// withEarlyAnimator adds an EarlyAnimatorUpdate, which changes what Enable(false) turns
        /// off.
        /// </summary>
        private PlayerComponentsHelper NewHelper(bool withEarlyAnimator)
        {
            var root = NewInactive("Player");
            var helper = root.AddComponent<PlayerComponentsHelper>();
            var animator = root.AddComponent<Animator>();
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            var sprites = root.AddComponent<SpritesAccessor>();
            sprites.AddMostFrontSprite(root.AddComponent<SpriteRenderer>());
            Engine.SetField(helper, "Transform", root.transform);
            Engine.SetField(helper, "SpriteTransform", root.transform);
            Engine.SetField(helper, "Animator", animator);
            Engine.SetField(helper, "RootAnimator", new GameObject("Root").AddComponent<Animator>());
            Engine.SetField(helper, "RigidBody", root.AddComponent<Rigidbody2D>());
            Engine.SetField(helper, "SpriteAccesor", sprites);
            if (withEarlyAnimator)
            {
                Engine.SetField(helper, "EarlyAnimator", root.AddComponent<EarlyAnimatorUpdate>());
            }
            root.SetActive(true);
            return helper;
        }

        [Fact]
        public void ComponentsHelperEnablesItsComponents()
        {
            var helper = NewHelper(false);
            // As a pool instance, Enable(false) deactivates the whole GameObject as well as
            // disabling the animator, rigidbody simulation, main sprite and the helper itself.
            helper.IsPoolInstance = true;
            helper.Enable(false);
            Assert.False(helper.gameObject.activeSelf);
            Assert.Equal(AnimatorUpdateMode.Normal, helper.Animator.updateMode);
            Assert.False(helper.Animator.enabled);
            Assert.False(helper.RigidBody.simulated);
            Assert.False(helper.SpriteAccesor.Main.enabled);
            Assert.False(helper.enabled);

            // Enable(true) reactivates the object, the animator and the main sprite, but leaves
            // RootAnimator disabled.
            helper.Enable(true);
            Assert.True(helper.gameObject.activeSelf);
            Assert.True(helper.Animator.enabled);
            Assert.False(helper.RootAnimator.enabled);
            Assert.True(helper.SpriteAccesor.Main.enabled);

            // Not a pool instance and with an early animator: Enable(false) keeps the object and
            // the main Animator on and disables the EarlyAnimatorUpdate.
            var early = NewHelper(true);
            early.Enable(false);
            Assert.True(early.gameObject.activeSelf);
            Assert.True(early.Animator.enabled);
            Assert.False(early.EarlyAnimator.enabled);
        }

        [Fact]
        public void ComponentsHelperFacing()
        {
            var helper = NewHelper(false);
            // A negative x scale means facing left: the direction is the sign, -1, not the -2
            // scale, and vectors get their x flipped; ResetComponents restores a positive x scale
            // while keeping its magnitude 2.
            helper.SpriteTransform.localScale = new Vector3(-2, 1, 1);
            Assert.Equal(-1f, helper.GetLookingDirection());
            Assert.True(helper.IsLookingLeft());
            Assert.Equal(new Vector2(-3, 1), helper.GetVectorInLookingDirection(new Vector2(3, 1)));
            helper.ResetComponents();
            Assert.Equal(new Vector3(2, 1, 1), helper.SpriteTransform.localScale);
            Assert.True(helper.IsLookingRight());
        }

        [Fact]
        public void CircleColliderCoverage()
        {
            // Unit circle at the origin. Full cover needs centre distance plus collider radius
            // within the covering radius: (0.5, 0) with radius 2 gives 0.5 + 1 <= 2, while radius
            // 0.5 at the centre is too small. Intersection is strict: centres 2 apart with radii 1
            // and 1 only touch and count as apart, 1.9 apart overlaps.
            Collider2D circle = new GameObject("Circle").AddComponent<CircleCollider2D>();
            ((CircleCollider2D)circle).radius = 1f;
            Assert.Equal(1f, circle.GetPercentageCoveredByCircle(Vector3.zero, 3f));
            Assert.Equal(0f, circle.GetPercentageCoveredByCircle(new Vector3(10, 0), 3f));
            Assert.Equal(0.25f, circle.GetPercentageCoveredByCircle(new Vector3(2.5f, 0), 2f));
            Assert.True(circle.IsFullyCoveredByCircle(new Vector3(0.5f, 0), 2f));
            Assert.False(circle.IsFullyCoveredByCircle(Vector3.zero, 0.5f));
            Assert.False(circle.IntersectsWithCircle(new Vector3(2, 0), 1f));
            Assert.True(circle.IntersectsWithCircle(new Vector3(1.9f, 0), 1f));
            // A smaller circle inside covers only its share of the collider's area.
            Assert.Equal(0.25f, circle.GetPercentageCoveredByCircle(Vector3.zero, 0.5f));
            // Scaled by 2, the collider has a radius of 2 in world space.
            circle.transform.localScale = new Vector3(2, 2, 1);
            // The world radius 2 is now used: 0 + 2 > 1.5 so no full cover, and 2.5 < 2 + 1 so the
            // circles overlap.
            Assert.False(circle.IsFullyCoveredByCircle(Vector3.zero, 1.5f));
            Assert.True(circle.IntersectsWithCircle(new Vector3(2.5f, 0), 1f));
        }

        [Fact]
        public void BoxColliderCoverageFollowsItsTransform()
        {
            // A 2 x 2 box scaled by 2 is 4 x 4 in world space, so centre to corner is 2 * sqrt(2)
            // = 2.83; rotating by 45 degrees turns those corners onto the axes.
            var boxCollider = new GameObject("Box").AddComponent<BoxCollider2D>();
            boxCollider.size = new Vector2(2, 2);
            Collider2D box = boxCollider;
            box.transform.position = new Vector3(10, 0);
            box.transform.rotation = Quaternion.Euler(0, 0, 45);
            box.transform.localScale = new Vector3(2, 2, 1);
            // Corners sit 2.83 from the centre, on the axes.
            Assert.Equal(1f, box.GetPercentageCoveredByCircle(new Vector3(10, 0), 3f));
            // A small circle on the right corner gives 0.25, one corner of four inside it, the
            // same vertex counting the polygon check shows.
            Assert.Equal(0.25f, box.GetPercentageCoveredByCircle(new Vector3(12.83f, 0), 0.5f));
            // Full cover switches between 2.8 and 2.9 because the corners sit at 2.83; at (13, 0)
            // a 0.5 circle reaches 0.17 past the corner and intersects, at (14, 0) the gap of 1.17
            // is too wide.
            Assert.True(box.IsFullyCoveredByCircle(new Vector3(10, 0), 2.9f));
            Assert.False(box.IsFullyCoveredByCircle(new Vector3(10, 0), 2.8f));
            Assert.True(box.IntersectsWithCircle(new Vector3(13, 0), 0.5f));
            Assert.False(box.IntersectsWithCircle(new Vector3(14, 0), 0.5f));
        }

        [Fact]
        public void PolygonColliderCoverageCountsVertices()
        {
            var polygon = new GameObject("Polygon").AddComponent<PolygonCollider2D>();
            // Scaled by 2 and moved to (5, 5), the triangle's world vertices are (5, 5), (7, 5)
            // and (5, 7). Radius 1 around (5, 5) holds one of three vertices, hence 1/3; radius 2
            // reaches the other two exactly, and that still counts as fully covered.
            polygon.points = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1) };
            polygon.transform.position = new Vector3(5, 5);
            polygon.transform.localScale = new Vector3(2, 2, 1);
            Collider2D collider = polygon;
            Assert.Equal(1f, collider.GetPercentageCoveredByCircle(new Vector3(5, 5), 2.5f));
            Assert.Equal(1f / 3f, collider.GetPercentageCoveredByCircle(new Vector3(5, 5), 1f));
            Assert.True(collider.IsFullyCoveredByCircle(new Vector3(5, 5), 2f));
            Assert.True(collider.IntersectsWithCircle(new Vector3(5, 5), 0.5f));
            Assert.False(collider.IntersectsWithCircle(Vector3.zero, 0.5f));
        }

        [Fact]
        public void EnumExtensionsWrap()
        {
            // Next and Previous wrap around the declared values, ToInt gives the position and
            // ToEnum goes back; calling Next on a float, which is not an enum, throws
            // ArgumentException.
            Assert.Equal(Phase.Second, Phase.First.Next());
            Assert.Equal(Phase.First, Phase.Third.Next());
            Assert.Equal(Phase.Third, Phase.First.Previous());
            Assert.Equal(2, Phase.Third.ToInt());
            Assert.Equal(Phase.Second, 1.ToEnum<Phase>());
            Assert.Throws<System.ArgumentException>(() => 3.5f.Next());
        }

        [Fact]
        public void TransformAndVectorExtensions()
        {
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(1, 1, 1);
            var child = new GameObject("Child").transform;
            child.SetParent(parent, false);
            // SetPositionX sets the world x and keeps the world y and z: with the parent at (1, 1,
            // 1), world (5, 1, 1) is local (4, 0, 0).
            child.SetPositionX(5);
            Assert.Equal(new Vector3(4, 0, 0), child.localPosition);
            // Only x becomes 3 and only y is negated, so (1, 1, 1) turns into (3, -1, 1).
            child.SetLocalScaleX(3);
            child.FlipLocalScaleY();
            Assert.Equal(new Vector3(3, -1, 1), child.localScale);
            // Set2DPosition sets world x and y and keeps the world z of 1 inherited from the
            // parent.
            child.Set2DPosition(new Vector2(2, 2));
            Assert.Equal(new Vector3(2, 2, 1), child.position);
            // A 90 degree turn about z makes the local right axis point up; == allows for rounding
            // in the rotation.
            child.Add2DRotation(90);
            Assert.True(new Vector3(0, 1, 0) == child.right);

            // Rotate2D turns x and y counter-clockwise and keeps z of 7; Rotate does the same for
            // a Vector2.
            Assert.True(new Vector3(0, 1, 7) == new Vector3(1, 0, 7).Rotate2D(90));
            Assert.True(new Vector2(-1, 0) == new Vector2(0, 1).Rotate(90));
            Assert.Equal(new Vector3(-1, 2, 3), new Vector3(1, 2, 3).XFlipped());
            Assert.Equal(new Vector2(1, -2), new Vector2(1, 2).YFlipped());
            // IsInRange treats x and y as min and max: 2 lies in [1, 2] with the bound included,
            // while 2.5 fails against (3, 2) because x is above it; RandomInRange draws from the
            // same kind of range.
            Assert.True(new Vector2(1, 2).IsInRange(2));
            Assert.False(new Vector3(3, 2).IsInRange(2.5f));
            // WithSign(0) yields a positive result, and WithRandomSign keeps the magnitude.
            Assert.Equal(3f, (-3f).WithSign(0f));
            Assert.Equal(5, System.Math.Abs(5.WithRandomSign()));
            Assert.InRange(new Vector2(1, 2).RandomInRange(), 1f, 2f);
            Assert.Equal(new Color(1, 0, 0, 0.5f), new Color(1, 0, 0).WithAlpha(0.5f));
        }

        [Fact]
        public void ComponentAndRendererExtensions()
        {
            var gameObject = new GameObject("Thing") { layer = 3 };
            var time = gameObject.GetOrAddComponent<TimeManager>();
            Assert.Same(time, gameObject.GetOrAddComponent<TimeManager>());
            Assert.Same(time, gameObject.GetOrAddComponent(typeof(TimeManager)));
            // IsInLayerMask takes a bit mask: layer 3 is bit 1 << 3 = 8, so mask 8 matches and
            // mask 4, layer 2, does not.
            Assert.True(gameObject.IsInLayerMask(8));
            Assert.False(gameObject.IsInLayerMask(4));

            var animator = gameObject.AddComponent<Animator>();
            // SetPlayDirection(true) sets a reversed direction rather than toggling it, so calling
            // it twice still leaves -0.5; false restores the positive 0.5 set by SetTimeScale.
            animator.SetTimeScale(0.5f);
            animator.SetPlayDirection(true);
            animator.SetPlayDirection(true);
            Assert.Equal(-0.5f, animator.GetFloat(AnimatorExtensions.TIMESCALE_PARAMETER));
            animator.SetPlayDirection(false);
            Assert.Equal(0.5f, animator.GetFloat(AnimatorExtensions.TIMESCALE_PARAMETER));

            var button = gameObject.AddComponent<Button>();
            button.SetNormalColor(Color.black);
            button.SetHighlightedColor(new Color(1, 0, 0));
            Assert.Equal((Color.black, new Color(1, 0, 0)), (button.colors.normalColor, button.colors.highlightedColor));

            var shared = new Material(Shader.Find("Sprites"));
            var renderer = gameObject.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = shared;
            // The alpha set on the renderer reads back as 0.3 while the shared material's _Alpha
            // stays 0, so other renderers using that material are unaffected.
            renderer.SetMaterialAlpha(0.3f);
            Assert.Equal(0.3f, renderer.GetMaterialAlpha());
            Assert.Equal(0f, shared.GetFloat(Shader.PropertyToID("_Alpha")));

            var particles = gameObject.AddComponent<ParticleSystem>();
            var childParticles = new GameObject("Sparks").AddComponent<ParticleSystem>();
            childParticles.transform.SetParent(gameObject.transform, false);
            // The paused system and its child are both stopped by StopEvenIfPaused.
            particles.Pause();
            particles.StopEvenIfPaused();
            Assert.True(particles.isStopped && childParticles.isStopped);

            // CloneJson returns a separate object carrying the same field values.
            var parameters = new CharacterActingParameters { AnimationName = "Wave", StartFrame = 4 };
            var clone = parameters.CloneJson();
            Assert.NotSame(parameters, clone);
            Assert.Equal(("Wave", 4), (clone.AnimationName, clone.StartFrame));
        }
    }
}
