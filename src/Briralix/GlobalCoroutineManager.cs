/*
 * A MonoBehaviour whose StopCoroutines stops every coroutine started on it.
 */
using UnityEngine;

namespace Briralix
{
    public class GlobalCoroutineManager : MonoBehaviour
    {
        public void StopCoroutines()
        {
            StopAllCoroutines();
        }
    }
}
