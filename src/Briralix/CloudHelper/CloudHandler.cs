using UnityEngine;

namespace Briralix.CloudHelper
{
    /// <summary>The player's cloud records (progress sync); the game keeps none here, so clearing them only reports it.</summary>
    public class CloudHandler : MonoBehaviour
    {
        public void DeleteAllRecords()
        {
            DebugManager.Log("CloudHandler: DeleteAllRecords");
        }
    }
}
