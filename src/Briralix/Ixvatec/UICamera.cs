/*
 * Exposes a camera assigned in the scene through the Camera property.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class UICamera : MonoBehaviour
    {
        [SerializeField] private Camera _camera;

        public Camera Camera => _camera;
    }
}
