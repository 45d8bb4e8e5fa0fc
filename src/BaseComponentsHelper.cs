/*
 * Abstract MonoBehaviour that holds a character's serialized component references and switches
 * them on and off together. Enable toggles, in turn, the GameObject for pool instances, rigid body
 * simulation, the animator or its early-update wrapper, the sprite accessor and this script, and
 * always turns the root animator off. Facing is read from the sign of the sprite transform's x
 * scale.
 */
using UnityEngine;

namespace Dorretix
{
    public abstract class BaseComponentsHelper : MonoBehaviour
    {
        /// <summary>
        /// field: SerializeField serializes each auto-property's backing field, so the inspector
        /// can assign these while other code cannot set them; SpriteCenter alone has a public
        /// setter.
        /// </summary>
        [field: SerializeField, ShowPropertyName]
        public Animator Animator { get; private set; }
        [field: SerializeField, ShowPropertyName]
        public Animator RootAnimator { get; private set; }
        [field: SerializeField, ShowPropertyName]
        public Transform Transform { get; private set; }      // My transform  reference
        [field: SerializeField, ShowPropertyName]
        public Rigidbody2D RigidBody { get; private set; }

        [field: SerializeField, ShowPropertyName]
        public Transform SpriteTransform { get; private set; }  // Root of my visual representation of my body. Where my sprites live.

        [field: SerializeField, ShowPropertyName]
        public Transform SpriteCenter { get; set; }

        [field: SerializeField, ShowPropertyName]
        public EarlyAnimatorUpdate EarlyAnimator { get; private set; }

        [field: SerializeField, ShowPropertyName]
        public SpritesAccessor SpriteAccesor { get; private set; }

        public Vector3 Position
        {
            get { return Transform.position; }
        }

        public GameObject GameObject
        {
            get { return Transform.gameObject; }
        }

        public float GetLookingDirection()
        {
            return Mathf.Sign(SpriteTransform.localScale.x);
        }

        public bool IsLookingLeft()
        {
            return GetLookingDirection() < 0.0f;
        }

        public bool IsLookingRight()
        {
            return !IsLookingLeft();
        }

        /// <summary>
        /// Only when set does Enable also activate or deactivate the whole GameObject.
        /// </summary>
        public bool IsPoolInstance { protected get; set; } = false;

        public Vector2 GetVectorInLookingDirection(Vector2 vec)
        {
            return (IsLookingLeft()) ? vec.XFlipped() : vec;
        }

        public virtual void Enable(bool enable)
        {
            if (IsPoolInstance)
            {
                this.gameObject.SetActive(enable);
            }

            // Disabling returns a non-Normal update mode to Normal; enabling leaves the mode as it
            // is.
            if (!enable && Animator.updateMode != AnimatorUpdateMode.Normal)
            {
                Animator.updateMode = AnimatorUpdateMode.Normal;
            }

            EnableRigidBody(enable);

            // When an EarlyAnimator exists it is toggled in place of Animator, leaving Animator's
            // enabled flag unchanged.
            if (EarlyAnimator == null)
            {
                Animator.enabled = enable;
            }
            else
            {
                EarlyAnimator.enabled = enable;
            }

            // The root animator is turned off on both enable and disable.
            if (RootAnimator != null)
            {
                RootAnimator.enabled = false; // Extraneous animator in main prefab container object.
            }

            SpriteAccesor.SetEnabled(enable);
            this.enabled = enable;
        }

        public virtual void EnableRigidBody(bool enable)
        {
            if (RigidBody != null)
            {
                RigidBody.simulated = enable;
            }
        }

        /// <summary>
        /// Restores right-facing by making the sprite x scale positive while keeping its magnitude,
        /// e.g. -1.5 becomes 1.5.
        /// </summary>
        public virtual void ResetComponents()
        {
            //Reset horizontal flip
            Vector3 scale = SpriteTransform.localScale;
            scale.x = Mathf.Abs(scale.x);
            SpriteTransform.localScale = scale;
        }

        public virtual void ResetGameState()
        {
            // Has to be implemented by all derived classes that may have state
        }

        protected void Start()
        {
            
        }

        public void OnDestroy()
        {
        }
    }

}
