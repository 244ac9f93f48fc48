using UnityEngine;

namespace Briralix.Ixvatec
{
    /// <summary>A page of the main menu's tabs: shown by Activate, hidden by Deactivate.</summary>
    public class UIMainTabPage : MonoBehaviour
    {
        public virtual void Activate()
        {
            gameObject.SetActive(true);
            OnStatusChanged(true);
        }

        public virtual void Deactivate()
        {
            gameObject.SetActive(false);
            OnStatusChanged(false);
        }

        protected virtual void OnStatusChanged(bool status)
        {
        }
    }
}
