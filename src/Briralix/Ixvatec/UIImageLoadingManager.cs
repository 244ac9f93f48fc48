using UnityEngine;

namespace Briralix.Ixvatec {
	public class UIImageLoadingManager : MonoBehaviour {
		// Use this for initialization
		void Start () {

		}
		
		// Update is called once per frame

		void Update () {

		}
	}
}
