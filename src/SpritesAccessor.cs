/*
 * Component that keeps a character's sprites and attached particle systems in two stacked groups,
 * Front and Back, and applies sorting order, sorting layer, color, alpha and material values to
 * both together. Each Entry gives its sprites consecutive sorting orders and places its particles
 * above them for Front or below them for Back. Color and alpha also propagate to external FX and
 * other accessors registered with it, which are restored to white and alpha 1 on removal. The
 * first Front sprite is the reference for reading color, alpha, visibility and sorting layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorretix
{

    /// <summary>
    /// Utility class used for accesing the sprites on a character
    /// and accessing and controling all the FXs related to it
    /// </summary>
    public class SpritesAccessor : MonoBehaviour
    {
        [System.Serializable]
        public class Entry
        {
            /// <summary>
            /// Used by MostFront and MostBack to know whether particles or sprites hold the group's
            /// outermost order.
            /// </summary>
            public enum ParticlesOrder
            {
                None      = -1,
                MostFront = 0,
                MostBack  = 1,
            }
            /// <summary>
            /// Set by the constructor for each group rather than edited in the inspector.
            /// </summary>
            [HideInInspector]
            public ParticlesOrder m_ParticlesOrder;
            public List<SpriteRenderer> Sprites = new List<SpriteRenderer>(4);
            /// <summary>
            /// The particleSystemRenderers are not going to be used, but we hold 
            /// this list to be able to sort the particles among other particles
            /// and have the interface hold them properly sorted.
            /// </summary>
            [HideInInspector]
            public List<ParticleSystemRenderer> Particles = new List<ParticleSystemRenderer>(64);
            /// <summary>
            /// Sorting, stopping and particle alpha all go through these accessors' Renderer and
            /// System members.
            /// </summary>
            public List<ParticleSystemAccessor> ParticleSystems = new List<ParticleSystemAccessor>(64);

            public Entry(ParticlesOrder particlesOrder)
            {
                m_ParticlesOrder = particlesOrder;
            }
            /// <summary>
            /// Reapplies consecutive orders from the group's current base, closing gaps left by
            /// inserts and removals. The base is the first sprite's order, or with no sprites the
            /// order the sprites would start at; an empty group is left untouched.
            /// </summary>
            public void Refresh(bool addParticlesFirst)
            {
                int lowestSortingOrder;
                if (Sprites.Count > 0)
                {
                    lowestSortingOrder = Sprites[0].sortingOrder;
                }
                else if (ParticleSystems.Count > 0)
                {
                    // With no sprites and particles placed before sprites, the base is one past
                    // the last particle, so particles at 8 and 9 give 10 and are rewritten as 8
                    // and 9. Otherwise particles start at the first particle's order.
                    lowestSortingOrder = addParticlesFirst ? ParticleSystems[ParticleSystems.Count - 1].Renderer.sortingOrder + 1 : ParticleSystems[0].Renderer.sortingOrder;
                }
                else
                {
                    return;
                }
            
                SetSortingOrder(lowestSortingOrder, addParticlesFirst);
            }
            /// <summary>
            /// Highest order in the group: the last particle when particles sit in front and exist,
            /// else the last sprite. Needs at least one sprite when that fallback is taken.
            /// </summary>
            public int MostFront()
            {
                if (m_ParticlesOrder == ParticlesOrder.MostFront && ParticleSystems.Count > 0)
                {
                    return ParticleSystems[ParticleSystems.Count - 1].Renderer.sortingOrder;
                }
                return Sprites[Sprites.Count - 1].sortingOrder;
            }
            /// <summary>
            /// Lowest order: the first particle when particles sit behind and exist, else the first
            /// sprite.
            /// </summary>
            public int MostBack()
            {
                if (m_ParticlesOrder == ParticlesOrder.MostBack && ParticleSystems.Count > 0)
                {
                    return ParticleSystems[0].Renderer.sortingOrder;
                }
                return Sprites[0].sortingOrder;
            }
            public void SetEnabled(bool isEnabled)
            {
                for (int i = 0; i < Sprites.Count; ++i)
                {
                    Sprites[i].enabled = isEnabled;
                }
            }
            public void SetMaterialFloat(int parameterId, float value)
            {
                for (int spIdx = 0; spIdx < Sprites.Count; ++spIdx)
                {
                    // Renderer.material gives each sprite its own material instance, so values are
                    // set per sprite.
                    Sprites[spIdx].material.SetFloat(parameterId, value);
                }
            }
            public void SetMaterialVector(int parameterId, Vector4 value)
            {
                for (int spIdx = 0; spIdx < Sprites.Count; ++spIdx)
                {
                    Sprites[spIdx].material.SetVector(parameterId, value);
                }
            }
            public Vector4 GetMaterialVector(int parameterId)
            {
                if (Sprites.Count > 0)
                {
                    // Reads the first sprite only; an empty group gives zero.
                    return Sprites[0].material.GetVector(parameterId);
                }
                return Vector4.zero;
            }
            public void InsertSprite(int idx, SpriteRenderer sprite)
            {
                Sprites.Insert(idx, sprite);
            }
            public void AddSprite(SpriteRenderer sprite)
            {
                Sprites.Add(sprite);
            }
            public void RemoveSprite(SpriteRenderer sprite)
            {
                PerformanceUtils.RemoveElement(Sprites, sprite);
            }
            public void InsertParticle(int idx, ParticleSystemAccessor particleSystem)
            {
                ParticleSystems.Insert(idx, particleSystem);
            }
            public void AddParticle(ParticleSystemAccessor particleSystem)
            {
                ParticleSystems.Add(particleSystem);
            }
            public void RemoveParticle(ParticleSystemAccessor particleSystem)
            {
                PerformanceUtils.RemoveElement(ParticleSystems, particleSystem);
            }
            public void StopParticles()
            {
                for (int i = 0; i < ParticleSystems.Count; i++)
                {
                    // Each system is told to stop emitting through StopEvenIfPaused; the systems
                    // stay in the list.
                    ParticleSystems[i].System.StopEvenIfPaused(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }
            public void SetSortingOrder(int spriteOrder, bool addParticlesFirst)
            {
                //Set the sorting order for the sprites
                for (int spIdx = 0; spIdx < Sprites.Count; ++spIdx)
                {
                    // Sprites take consecutive orders upward from spriteOrder, with list order
                    // running back to front.
                    Sprites[spIdx].sortingOrder = spriteOrder;
                    ++spriteOrder;
                }

                //If we are adding particles in back, now that we have used our lowest sorting order in sprites
                //we can sort the renderers of particles back to the original value.
                if (addParticlesFirst)
                {
                    // Example: base 10 with three sprites and two particle systems gives sprites
                    // 10, 11 and 12 and a counter of 13. Minus 5 gives 8, so particles take 8 and
                    // 9 just below the sprites; without addParticlesFirst they take 13 and 14.
                    spriteOrder -= (Sprites.Count + ParticleSystems.Count);
                }

                for (int psIdx = 0; psIdx < ParticleSystems.Count; ++psIdx)
                {
                    ParticleSystems[psIdx].Renderer.sortingOrder = spriteOrder;
                    ++spriteOrder;
                }
            }
            /// <summary>
            /// Layer changes cover particles too, unlike color, which only sprites receive.
            /// </summary>
            public void SetSortingLayer(int sortingLayer)
            {
                for (int spIdx = 0; spIdx < Sprites.Count; ++spIdx)
                {
                    Sprites[spIdx].sortingLayerID = sortingLayer;
                }
                for (int psIdx = 0; psIdx < ParticleSystems.Count; ++psIdx)
                {
                    ParticleSystems[psIdx].Renderer.sortingLayerID = sortingLayer;
                }
            }
            public void SetColor(Color color)
            {
                for(int i=0; i < Sprites.Count; ++i)
                {
                    Sprites[i].color = color;
                }
            }
            public void SetAlpha(float alpha)
            {
                for (int i = 0; i < Sprites.Count; ++i)
                {
                    // Alpha goes through the material, not the sprite's vertex color that SetColor
                    // writes.
                    Sprites[i].SetMaterialAlpha(alpha);
                }
            }
            public void SetParticlesAlpha(float alpha)
            {
                for (int i = 0; i < ParticleSystems.Count; ++i)
                {
                    ParticleSystems[i].Renderer.SetMaterialAlpha(alpha);
                }
            }
        }
        public enum FXSortingOrder
        {
            OverFront,
            UnderBack,
            InBetween,
        }

        /// <summary>
        /// Front places its particles above its sprites, Back below.
        /// </summary>
        [SerializeField]
        protected Entry Front = new Entry(Entry.ParticlesOrder.MostFront);
        [SerializeField]
        protected Entry Back = new Entry(Entry.ParticlesOrder.MostBack);

        /// <summary>
        /// Not serialized, so it is false on each load until set at runtime; it gates every alpha
        /// write to external FX and accessors.
        /// </summary>
        [System.NonSerialized]
        public bool                  UpdatesExternalAlpha;
        /// <summary>
        /// External FX only follows this accessor's color and alpha; it is never given sorting
        /// orders, layers or enabling here.
        /// </summary>
        private Entry                ExternalFX = new Entry(Entry.ParticlesOrder.None);
        /// <summary>
        /// Other accessors that mirror this one's color and, with UpdatesExternalAlpha set, its
        /// alpha.
        /// </summary>
        private List<SpritesAccessor> ExternalSpriteAccesor = new List<SpritesAccessor>();
        /// <summary>
        /// Source of the sorting orders that the getters and SetSortingOrderToInitialValues read.
        /// </summary>
        private SpriteAccesorData    m_CurrentData;
        /// <summary>
        /// When set, SetAlpha also sets particle alpha.
        /// </summary>
        [SerializeField]
        private bool m_AlphaAffectsParticles;

        public void AddLeastFrontSprite(SpriteRenderer sprite)
        {
            // Index 0 is the lowest order within the group, so this sprite goes behind the other
            // front sprites once orders are reapplied.
            Front.InsertSprite(0, sprite);
        }
        public void AddMostFrontSprite(SpriteRenderer sprite)
        {
            Front.AddSprite(sprite);
        }
        public void AddMostBackSprite(SpriteRenderer sprite)
        {
            // Added after the back sprites, so it ends up frontmost among them once orders are
            // reapplied.
            Back.AddSprite(sprite);
        }
        public void RemoveFrontSprite(SpriteRenderer sprite)
        {
            Front.RemoveSprite(sprite);
        }
        public void RemoveBackSprite(SpriteRenderer sprite)
        {
            Back.RemoveSprite(sprite);
        }
        public void AddLeastFrontParticle(ParticleSystemAccessor particleSystem)
        {
            Front.InsertParticle(0, particleSystem);
        }
        public void AddMostFrontParticle(ParticleSystemAccessor particleSystem)
        {
            Front.AddParticle(particleSystem);
        }
        public void AddMostBackParticle(ParticleSystemAccessor particleSystem)
        {
            Back.AddParticle(particleSystem);
        }
        public void RemoveFrontParticle(ParticleSystemAccessor particleSystem)
        {
            Front.RemoveParticle(particleSystem);
        }
        public void RemoveBackParticle(ParticleSystemAccessor particleSystem)
        {
            Back.RemoveParticle(particleSystem);
        }
        public void StopAllParticles()
        {
            Front.StopParticles();
            Back.StopParticles();
        }

        public void AddExternalFXSprite(SpriteRenderer sprite)
        {
            if (UpdatesExternalAlpha)
            {
                // A new sprite adopts the current alpha if alpha is propagated, and the current
                // color in any case, before it is tracked; both values are read from Main.
                sprite.SetMaterialAlpha(GetAlpha());
            }
            sprite.color = GetColor();
            ExternalFX.AddSprite(sprite);
        }
        public void RemoveExternalFXSprite(SpriteRenderer sprite)
        {
            ExternalFX.RemoveSprite(sprite);
            // Removal resets color to white and, when alpha is propagated, material alpha to 1.
            sprite.color = Color.white;
            if (UpdatesExternalAlpha)
            {
                sprite.SetMaterialAlpha(1f);
            }
        }
        public void AddExternalFXParticleSystem(ParticleSystemAccessor particle)
        {
            if (UpdatesExternalAlpha)
            {
                particle.Renderer.SetMaterialAlpha(GetAlpha());
            }
            ExternalFX.AddParticle(particle);
        }
        public void RemoveExternalFXParticleSystem(ParticleSystemAccessor particle)
        {
            ExternalFX.RemoveParticle(particle);
            if (UpdatesExternalAlpha)
            {
                particle.Renderer.SetMaterialAlpha(1f);
            }
        }
        public void AddExternalSpritesAccessor(SpritesAccessor accessor)
        {
            if (UpdatesExternalAlpha)
            {
                accessor.SetAlpha(GetAlpha());
                accessor.SetParticlesAlpha(GetAlpha());
            }
            accessor.SetColor(GetColor());
            ExternalSpriteAccesor.Add(accessor);
        }
        public void RemoveExternalSpritesAccessor(SpritesAccessor accessor)
        {
            // Removal restores white and, if alpha is propagated, alpha 1 on both the sprites and
            // the particles of the removed accessor.
            PerformanceUtils.RemoveElement(ExternalSpriteAccesor, accessor);
            accessor.SetColor(Color.white);
            if (UpdatesExternalAlpha)
            {
                accessor.SetAlpha(1f);
                accessor.SetParticlesAlpha(1f);
            }
        }

        private void SetExternalSpritesAccessorsColor(Color color)
        {
            for (int i = 0; i < ExternalSpriteAccesor.Count; i++)
            {
                ExternalSpriteAccesor[i].SetColor(color);
            }
        }
        private void SetExternalSpritesAccessorsAlpha(float alpha)
        {
            for (int i = 0; i < ExternalSpriteAccesor.Count; i++)
            {
                ExternalSpriteAccesor[i].SetAlpha(alpha);
            }
        }
        private void SetExternalSpriteAccesorParticlesAlpha(float alpha)
        {
            for (int i = 0; i < ExternalSpriteAccesor.Count; i++)
            {
                ExternalSpriteAccesor[i].SetParticlesAlpha(alpha);
            }
        }

        /// <summary>
        /// These return whatever was last set by SetSpriteAccesorData or copied from another
        /// accessor.
        /// </summary>
        public int GetSortingOrderFXBack()
        {
            return m_CurrentData.FXBackOrder;
        }
        public int GetSortingOrderUnderBack()
        {
            return m_CurrentData.UnderBackOrder;
        }
        public int GetSortingOrderUnderFront()
        {
            return m_CurrentData.UnderFrontOrder;
        }
        public int GetSortingOrderOverFront()
        {
            return m_CurrentData.OverFrontOrder;
        }
        public int GetSortingOrderFXFront()
        {
            return m_CurrentData.FXFrontOrder;
        }

        public void SetSortingLayer(string sortingLayer)
        {
            // Resolves a layer name to its id; both Front and Back then move to it.
            SetSortingLayer(SortingLayer.NameToID(sortingLayer));
        }
        public void SetSortingLayer(int sortingLayer)
        {
            Front.SetSortingLayer(sortingLayer);
            Back.SetSortingLayer(sortingLayer);
        }
        public int GetSortingLayerID()
        {
            // Read from Main, which SetSortingLayer updates along with every other front and back
            // renderer.
            return Main.sortingLayerID;
        }
        public void SetSpriteAccesorData(SpriteAccesorData data)
        {
            m_CurrentData = data;
            // Storing new data immediately reapplies its front and back base orders.
            SetSortingOrderToInitialValues();
        }
        public void SetSortingOrderToInitialValues()
        {
            SetSortingOrder(m_CurrentData.VisualFrontOrder, m_CurrentData.VisualBackOrder);
        }
        public void AssignSpriteAccesorDataFrom(SpritesAccessor other)
        {
            SetSpriteAccesorData(other.m_CurrentData);
        }
        public void SetSortingOrder(int frontOrder, int backOrder)
        {
            // Front particles follow its sprites; Back particles go below its sprites, ending just
            // under the back base.
            Front.SetSortingOrder(frontOrder, false);
            Back.SetSortingOrder(backOrder, true);
        }
        public void Refresh()
        {
            // Same layout as SetSortingOrder, but each group keeps its current base, for example
            // after adding or removing renderers.
            Front.Refresh(false);
            Back.Refresh(true);
        }
        public void SetEnabled(bool isEnabled)
        {
            Front.SetEnabled(isEnabled);
            Back.SetEnabled(isEnabled);
        }
        public void SetColor(Color color)
        {
            Front.SetColor(color);
            Back.SetColor(color);
            ExternalFX.SetColor(color);
            SetExternalSpritesAccessorsColor(color);
        }
        public Color GetColor()
        {
            return Main.color;
        }
        public void SetAlpha(float alpha)
        {
            Front.SetAlpha(alpha);
            Back.SetAlpha(alpha);
            // Sprites always take the alpha; particles take it only with m_AlphaAffectsParticles,
            // and external FX and accessors only with UpdatesExternalAlpha.
            if (m_AlphaAffectsParticles)
            {
                SetParticlesAlpha(alpha);
            }
            if (UpdatesExternalAlpha)
            {
                ExternalFX.SetAlpha(alpha);
                // Each external accessor applies the value through its own SetAlpha and flags, so
                // alpha can cascade along chained accessors.
                SetExternalSpritesAccessorsAlpha(alpha);
            }
        }
        public void SetParticlesAlpha(float alpha)
        {
            Front.SetParticlesAlpha(alpha);
            Back.SetParticlesAlpha(alpha);
            if (UpdatesExternalAlpha)
            {
                ExternalFX.SetParticlesAlpha(alpha);
                SetExternalSpriteAccesorParticlesAlpha(alpha);
            }
        }
        public void SetMaterialFloat(int parameterId, float value)
        {
            // Only Front and Back are set; external FX and accessors keep their own material
            // values.
            Front.SetMaterialFloat(parameterId, value);
            Back.SetMaterialFloat(parameterId, value);
        }
        public void SetMaterialVector(int parameterId, Vector4 value)
        {
            Front.SetMaterialVector(parameterId, value);
            Back.SetMaterialVector(parameterId, value);
        }

        public SpriteRenderer Main
        {
            get
            {
                // First front sprite; reads of color, alpha, visibility and layer all index it, so
                // callers can check HasMainSprite first.
                return Front.Sprites[0];
            }
        }
        public SpriteRenderer MainBack
        {
            get
            {
                // First back sprite; HasMainBackSprite tells whether one exists.
                return Back.Sprites[0];
            }
        }
        public bool HasMainSprite()
        {
            return Front.Sprites.Count > 0;
        }
        public bool HasMainBackSprite()
        {
            return Back.Sprites.Count > 0;
        }
        public bool IsVisible()
        {
            return Main.isVisible;
        }
        public float GetAlpha()
        {
            return Main.GetMaterialAlpha();
        }
        public float GetMaterialFloat(int paramterId)
        {
            return Main.material.GetFloat(paramterId);
        }
        public Vector4 GetMaterialVector(int parameterId)
        {
            // Goes through Front, so an empty front gives zero, unlike GetMaterialFloat, which
            // reads Main directly.
            return Front.GetMaterialVector(parameterId);
        }
    }
}
