using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// Advances an Animator that is left disabled from the scripts' Update, so its state is already
    /// current when characters read it in the same frame.
    /// </summary>
    public class EarlyAnimatorUpdate : MonoBehaviour
    {
        private Animator m_Animator;

        protected void Awake()
        {
            m_Animator = GetComponent<Animator>();
        }

        protected void Update()
        {
            m_Animator.Update(Utils.DeltaTime);
        }
    }
}
