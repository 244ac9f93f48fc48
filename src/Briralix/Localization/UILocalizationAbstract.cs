/*
 * Base for components that localize themselves once in Start and again whenever ForceLocalize is
 * called; subclasses supply Localize.
 */
using UnityEngine;

namespace Briralix.Localization
{
    public abstract class UILocalizationAbstract : MonoBehaviour
    {
        [SerializeField] protected bool _destroyAfterTranslate = true;

        protected abstract void Localize();

        protected virtual void Start()
        {
            Localize();
        }

        public virtual void ForceLocalize()
        {
            Localize();
        }
    }
}
