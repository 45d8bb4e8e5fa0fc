/*
 * Exercises sprite-group rendering helpers on a simulated scene: each test builds GameObjects,
 * drives SpritesAccessor, the material and colour updaters, a renderer group and mask components,
 * then reads back sorting orders, colours, material alpha and property-block vectors. Time moves
 * only through Engine.Step, directly or via RunFrames, so tweened values and anything applied in
 * Start are checked after a known number of seconds. xUnit builds a new instance for each test, so
 * the base constructor empties the scene and this constructor then adds the managers and a fresh
 * shared accessor before any test body runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using Xunit;

namespace Dorretix.Tests
{
    public class GraphicsTests : SceneTest
    {
        /// <summary>
        /// Property IDs are looked up once; kSpriteParams is reused as both a vector and a colour
        /// property in the updater test, so those two updaters point at the same slot.
        /// </summary>
        private static readonly int kSpriteParams = Shader.PropertyToID("_SpriteParams");
        private static readonly int kGlow = Shader.PropertyToID("_Glow");
        private readonly SpritesAccessor m_Accessor;

        /// <summary>
        /// Runs after SceneTest's constructor has emptied the scene, so every test starts with
        /// exactly these manager components and one accessor; the mask test's reuse of a returned
        /// property block depends on the pooled blocks the PoolManager provides.
        /// </summary>
        public GraphicsTests()
        {
            var manager = new GameObject("Manager");
            manager.AddComponent<PoolManager>();
            manager.AddComponent<DorretixManager>();
            manager.AddComponent<TimeManager>();
            m_Accessor = new GameObject("Accessor").AddComponent<SpritesAccessor>();
        }

        private static SpriteRenderer NewSprite()
        {
            return new GameObject("Sprite").AddComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Components are added while the object is inactive and it is activated last, so the
        /// accessor wakes with the ParticleSystem and its renderer already attached.
        /// </summary>
        private static ParticleSystemAccessor NewParticles()
        {
            var gameObject = NewInactive("Particles");
            gameObject.AddComponent<ParticleSystem>();
            gameObject.AddComponent<ParticleSystemRenderer>();
            var accessor = gameObject.AddComponent<ParticleSystemAccessor>();
            gameObject.SetActive(true);
            return accessor;
        }

        /// <summary>
        /// Copies the renderer's current property block into a new MaterialPropertyBlock and reads
        /// one vector, so the checks see what components wrote to the block rather than to the
        /// material. The index is passed on unchanged; the sprite-shape check asks for material 0.
        /// </summary>
        private static Vector4 BlockVector(Renderer renderer, string property, int materialIndex = -1)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block, materialIndex);
            return block.GetVector(Shader.PropertyToID(property));
        }

        [Fact]
        public void SpritesAccessorSortsAndColoursItsGroups()
        {
            // Sprites are added out of order: front goes in through AddLeastFrontSprite after
            // frontTop, yet ends at 10 under frontTop's 11, and the front particles take the next
            // slot, 12, above every front sprite; the back group counts up from 0 in the order its
            // sprites were added.
            SpriteRenderer front = NewSprite(), frontTop = NewSprite(), back = NewSprite(), backTop = NewSprite();
            ParticleSystemAccessor frontFx = NewParticles(), backFx = NewParticles();
            m_Accessor.AddMostFrontSprite(frontTop);
            m_Accessor.AddLeastFrontSprite(front);
            m_Accessor.AddMostBackSprite(back);
            m_Accessor.AddMostBackSprite(backTop);
            m_Accessor.AddMostFrontParticle(frontFx);
            m_Accessor.AddMostBackParticle(backFx);
            var data = new SpriteAccesorData();
            // The order fields are private, so they are set by reflection; only the visual front
            // order and the FX front order are given, the rest keep their defaults.
            Engine.SetField(data, "m_VisualFrontOrder", 10);
            Engine.SetField(data, "m_FXFrontOrder", 50);

            m_Accessor.SetSpriteAccesorData(data);
            Assert.Equal(new[] { 10, 11, 12 }, new[] { front.sortingOrder, frontTop.sortingOrder, frontFx.Renderer.sortingOrder });
            // Back particles go first, under the back sprites.
            Assert.Equal(new[] { -1, 0, 1 }, new[] { backFx.Renderer.sortingOrder, back.sortingOrder, backTop.sortingOrder });
            // ConvertAll ignores the six zeros and just calls GetSortingOrderFXFront six times: it
            // hands out 50, 51, 52, 53, 54 and then wraps back to 50, so five consecutive FX
            // orders are given before they repeat.
            Assert.Equal(new[] { 50, 51, 52, 53, 54, 50 }, System.Array.ConvertAll(new int[6], i => m_Accessor.GetSortingOrderFXFront()));

            // Once front leaves the group, Refresh recomputes the front particles from the sprites
            // still registered: frontTop now at 20 puts frontFx at 21.
            m_Accessor.RemoveFrontSprite(front);
            front.sortingOrder = 20;
            frontTop.sortingOrder = 20;
            m_Accessor.Refresh();
            Assert.Equal(21, frontFx.Renderer.sortingOrder);

            // Each group-wide setter is checked on one member, a different kind each time, to show
            // it reaches back sprites, back particles and front particles alike.
            m_Accessor.SetSortingLayer("Characters");
            m_Accessor.SetColor(Color.black);
            m_Accessor.SetAlpha(0.5f);
            m_Accessor.SetMaterialVector(kGlow, new Vector4(1, 2, 3, 4));
            m_Accessor.SetEnabled(false);
            m_Accessor.StopAllParticles();
            Assert.Equal(SortingLayer.NameToID("Characters"), backFx.Renderer.sortingLayerID);
            Assert.Equal(Color.black, back.color);
            Assert.Equal(0.5f, m_Accessor.GetAlpha());
            // Particle material alpha stays 0 after SetAlpha(0.5) because m_AlphaAffectsParticles
            // is still off here, while GetAlpha reports the 0.5 the accessor stored.
            Assert.Equal(0f, backFx.Renderer.GetMaterialAlpha());
            Assert.Equal(new Vector4(1, 2, 3, 4), backTop.material.GetVector(kGlow));
            Assert.False(backTop.enabled);
            Assert.True(frontFx.System.isStopped);

            // With no sprites, Refresh keeps the particles where they are.
            var fxOnly = new GameObject("FxOnly").AddComponent<SpritesAccessor>();
            // A second accessor with four particle systems and no sprites, two in each group.
            ParticleSystemAccessor[] fx = { NewParticles(), NewParticles(), NewParticles(), NewParticles() };
            fxOnly.AddMostBackParticle(fx[0]);
            fxOnly.AddMostBackParticle(fx[1]);
            fxOnly.AddMostFrontParticle(fx[2]);
            fxOnly.AddMostFrontParticle(fx[3]);
            // With 50 as the front order and 10 as the back, the two back particles sit just below
            // at 8 and 9 and the front ones count up from 50; the double Refresh shows these
            // orders survive repeated refreshes.
            fxOnly.SetSortingOrder(50, 10);
            fxOnly.Refresh();
            fxOnly.Refresh();
            Assert.Equal(new[] { 8, 9, 50, 51 }, System.Array.ConvertAll(fx, p => p.Renderer.sortingOrder));
        }

        /// <summary>
        /// External sprites, particles and nested accessors take colour from the owner but alpha
        /// only under two switches: UpdatesExternalAlpha for sprites and nested accessors, plus
        /// m_AlphaAffectsParticles for any particle system.
        /// </summary>
        [Fact]
        public void ExternalEffectsTakeAlphaOnlyWhenAsked()
        {
            m_Accessor.AddMostFrontSprite(NewSprite());
            var fxSprite = NewSprite();
            var fxParticles = NewParticles();
            var nested = new GameObject("Nested").AddComponent<SpritesAccessor>();
            var nestedSprite = NewSprite();
            var nestedParticles = NewParticles();
            nested.AddMostFrontSprite(nestedSprite);
            nested.AddMostFrontParticle(nestedParticles);
            m_Accessor.AddExternalFXSprite(fxSprite);
            m_Accessor.AddExternalFXParticleSystem(fxParticles);
            m_Accessor.AddExternalSpritesAccessor(nested);

            // With UpdatesExternalAlpha off, SetAlpha leaves the external sprite and the nested
            // accessor's sprite at material alpha 0, while SetColor still reaches the nested
            // sprite.
            m_Accessor.SetAlpha(0.3f);
            m_Accessor.SetColor(Color.black);
            Assert.Equal(0f, fxSprite.GetMaterialAlpha());
            Assert.Equal(0f, nestedSprite.GetMaterialAlpha());
            Assert.Equal(Color.black, nestedSprite.color);

            // Turning the property on makes the next SetAlpha reach the external sprite and the
            // nested sprite, but not yet any particles.
            m_Accessor.UpdatesExternalAlpha = true;
            m_Accessor.SetAlpha(0.6f);
            Assert.Equal(0.6f, fxSprite.GetMaterialAlpha());
            Assert.Equal(0.6f, nestedSprite.GetMaterialAlpha());
            // Particles follow SetAlpha only with m_AlphaAffectsParticles.
            Assert.Equal(0f, fxParticles.Renderer.GetMaterialAlpha());
            // Private flag set by reflection; the following SetAlpha then reaches both the
            // directly added particle system and the one inside the nested accessor.
            Engine.SetField(m_Accessor, "m_AlphaAffectsParticles", true);
            m_Accessor.SetAlpha(0.7f);
            Assert.Equal(0.7f, fxParticles.Renderer.GetMaterialAlpha());
            Assert.Equal(0.7f, nestedParticles.Renderer.GetMaterialAlpha());
            // Removing the nested accessor resets its sprite and its particles to material alpha 1
            // instead of leaving the 0.7 the owner last pushed.
            m_Accessor.RemoveExternalSpritesAccessor(nested);
            Assert.Equal(1f, nestedSprite.GetMaterialAlpha());
            Assert.Equal(1f, nestedParticles.Renderer.GetMaterialAlpha());

            // Removing an external sprite likewise restores white and alpha 1, undoing the earlier
            // SetColor(black) and SetAlpha calls.
            m_Accessor.RemoveExternalFXSprite(fxSprite);
            Assert.Equal(Color.white, fxSprite.color);
            Assert.Equal(1f, fxSprite.GetMaterialAlpha());
        }

        [Fact]
        public void UpdatersTweenOverFramesAndRevert()
        {
            var sprite = NewSprite();
            m_Accessor.AddMostFrontSprite(sprite);
            var glow = new MaterialFloatUpdater(kGlow, m_Accessor);
            var tint = new SpriteColorUpdater(m_Accessor);
            var vector = new MaterialVector3Updater(kSpriteParams, m_Accessor);
            var colour = new MaterialColorUpdater(kSpriteParams, m_Accessor);
            // One step runs before the starts, so the checks depend only on time elapsed after
            // Start: two more 0.25 s steps put the 0-to-1 glow over 1 s at 0.5, and the 0.5 s tint
            // exactly at its end, hence black and finished.
            Engine.Step(0.25f);
            glow.Start(0f, 1f, 1f);
            tint.Start(Color.black, 0.5f);

            for (int frame = 0; frame < 2; frame++)
            {
                Engine.Step(0.25f);
                glow.Update();
                tint.Update();
            }
            Assert.Equal(0.5f, m_Accessor.GetMaterialFloat(kGlow), 3);
            Assert.Equal(Color.black, sprite.color);
            Assert.True(tint.HasFinished);

            // RevertState runs the glow back toward its start value 0 at the same rate: one 0.25 s
            // step lowers 0.5 to 0.25, and Target now reports 0.
            glow.RevertState();
            Engine.Step(0.25f);
            glow.Update();
            Assert.Equal(0.25f, m_Accessor.GetMaterialFloat(kGlow), 3);
            Assert.Equal(0f, glow.Target);
            // Reverting a zero-duration start takes no time either.
            glow.Start(1f, 0f, 0f);
            glow.RevertState();
            Engine.Step(0.25f);
            glow.Update();
            Assert.Equal(1f, m_Accessor.GetMaterialFloat(kGlow));

            // A zero-duration vector start: the first Update applies the value and returns true,
            // the next returns false once it is done, and the Vector3 lands in the Vector4
            // property with w at 0.
            vector.Start(new Vector3(1, 2, 3), 0f);
            Assert.True(vector.Update());
            Assert.False(vector.Update());
            Assert.Equal(new Vector4(1, 2, 3, 0), m_Accessor.GetMaterialVector(kSpriteParams));
            // Stop right after Start leaves nothing to run, so the first Update already returns
            // false.
            colour.Start(Color.white, 1f);
            colour.Stop();
            Assert.False(colour.Update());
        }

        [Fact]
        public void RendererGroupSetsColourAlphaAndLayer()
        {
            SpriteRenderer first = NewSprite(), second = NewSprite();
            first.SetMaterialAlpha(0.8f);
            // Built inactive so the start-alpha fields are set before the group wakes; one frame
            // then lets Start run, after which second reads 0.4 and first's own 0.8 no longer
            // shows.
            var group = NewInactive("Group").AddComponent<SpriteRendererComponentGroup>();
            group.Elements = new List<SpriteRenderer> { first, second };
            group.m_SetMaterialAlphaOnStart = true;
            group.m_StartMaterialAlpha = 0.4f;
            group.gameObject.SetActive(true);
            RunFrames(1);
            Assert.Equal(0.4f, second.GetMaterialAlpha());

            // With m_TintAffectsAlpha off, SetRendererColor keeps the 0.5 alpha set just before
            // and takes only black's RGB, giving (0, 0, 0, 0.5); with it on, black's own alpha 1
            // is used.
            group.SetRendererAlpha(0.5f);
            group.m_TintAffectsAlpha = false;
            group.SetRendererColor(Color.black);
            Assert.Equal(new Color(0, 0, 0, 0.5f), first.color);
            group.m_TintAffectsAlpha = true;
            group.SetRendererColor(Color.black);
            Assert.Equal(Color.black, second.color);
            group.SetSortingLayerID(3);
            Assert.Equal(3, second.sortingLayerID);

            // The blend is set up with 0 and 1 and read after a single 0.5 s frame.
            var blend = new BlendFloat();
            group.SetupBlendMaterialAlpha(blend, 0f, 1f);
            RunFrames(1, 0.5f);
            Assert.Equal(0.2f, blend.Value, 3);
        }

        [Fact]
        public void MaskMaterialsWriteSpriteUVsAndMaskVectors()
        {
            // A 50 x 40 rect at (20, 10) in a 100 x 100 texture gives _SpriteParams as rect over
            // texture size: (20/100, 10/100, 50/100, 40/100) = (0.2, 0.1, 0.5, 0.4).
            var sprite = Sprite.Create(new Texture2D(100, 100), new Rect(20, 10, 50, 40), new Vector2(0.5f, 0.5f));
            // The horizontal object is built inactive so m_Left and m_Offset are in place before
            // it wakes; the vertical one is active at once and keeps its defaults.
            var horizontal = NewInactive("Horizontal");
            var horizontalRenderer = horizontal.AddComponent<SpriteRenderer>();
            horizontalRenderer.sprite = sprite;
            var horizontalMask = horizontal.AddComponent<HorizontalMaskMaterial>();
            Engine.SetField(horizontalMask, "m_Left", 0.25f);
            Engine.SetField(horizontalMask, "m_Offset", 0.5f);
            var vertical = new GameObject("Vertical");
            vertical.AddComponent<SpriteRenderer>().sprite = sprite;
            vertical.AddComponent<VerticalMaskMaterial>();
            horizontal.SetActive(true);
            RunFrames(1);

            Assert.Equal(new Vector4(0.2f, 0.1f, 0.5f, 0.4f), BlockVector(horizontalRenderer, "_SpriteParams"));
            // The two set fields land in x and z; the other components come out as 1 and 0,
            // matching the all-default vertical vector (0, 1, 0, 0).
            Assert.Equal(new Vector4(0.25f, 1f, 0.5f, 0f), BlockVector(horizontalRenderer, "_HorizontalMask"));
            Assert.Equal(new Vector4(0f, 1f, 0f, 0f), BlockVector(vertical.GetComponent<SpriteRenderer>(), "_VerticalMask"));

            // The block goes back to the pool, so the next one handed out is the mask's.
            Object.Destroy(horizontal);
            // The vector still reads the mask's values, so a block returned to the pool is not
            // cleared before it is handed out again.
            var returned = GraphicUtils.GetMaterialPropertyBlock();
            Assert.Equal(new Vector4(0.25f, 1f, 0.5f, 0f), returned.GetVector(Shader.PropertyToID("_HorizontalMask")));
        }

        [Fact]
        public void SpriteParamsRenderTexturesAndSpriteShapes()
        {
            // A 10 x 4 rect at height 2 in a 10 x 10 texture gives (0, 0.2, 1, 0.4); == is used
            // because Unity's Vector4 operator tolerates the rounding in those divisions, which
            // exact Equal would not.
            var sprite = Sprite.Create(new Texture2D(10, 10), new Rect(0, 2, 10, 4), Vector2.zero);
            var paramsObject = NewInactive("Params");
            var renderer = paramsObject.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            // m_SpriteRenderer is wired by reflection while the object is inactive, and the block
            // is already written on activation, with no frame run.
            Engine.SetField(paramsObject.AddComponent<SetSpriteParamsComponent>(), "m_SpriteRenderer", renderer);
            paramsObject.SetActive(true);
            Assert.True(new Vector4(0f, 0.2f, 1f, 0.4f) == BlockVector(renderer, "_SpriteParams"));

            var block = new MaterialPropertyBlock();
            // Passing true and 0.25 changes only y and w from the plain values: 0.2 becomes 0.5
            // and 0.4 becomes -0.3, while x and z stay 0 and 1.
            GraphicUtils.InitSpriteParams(block, renderer, true, 0.25f);
            Assert.True(new Vector4(0f, 0.5f, 1f, -0.3f) == block.GetVector(kSpriteParams));

            var texture = new RenderTexture(4, 4, 0);
            var previous = new RenderTexture(4, 4, 0);
            // A different texture is made active first so the check can show
            // ClearRenderTextureColor puts the previously active texture back after clearing to
            // black.
            RenderTexture.active = previous;
            GraphicUtils.ClearRenderTextureColor(texture);
            Assert.Equal(Color.black, texture.clearedColor);
            Assert.Same(previous, RenderTexture.active);

            var shape = NewInactive("Shape");
            var shapeRenderer = shape.AddComponent<SpriteShapeRenderer>();
            var modifier = shape.AddComponent<SpriteShapeModifier>();
            // The modifier is pointed at the shape renderer by reflection; after one frame
            // material 0's _MainTex_ST has scale (1, 1) and the filling offset of 25 shows as
            // -0.25 in the x offset.
            Engine.SetField(modifier, "m_SpriteShape", shapeRenderer);
            Engine.SetField(modifier, "m_FillingOffsetX", 25f);
            shape.SetActive(true);
            RunFrames(1);
            Assert.Equal(new Vector4(1f, 1f, -0.25f, 0f), BlockVector(shapeRenderer, "_MainTex_ST", 0));
        }
    }
}
