/*
 * Opens the help centre or its new-request form by adding paths to the domain in GameConfig. The
 * user id is the device's unique identifier.
 */
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    public class ZendeskManager
    {
        [Inject] private readonly GameConfig _gameConfig;

        public static string GetUserId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public void ContactUs()
        {
            Application.OpenURL(_gameConfig.ZendeskDomain + "/hc/requests/new");
        }

        public void OpenHelp()
        {
            Application.OpenURL(_gameConfig.ZendeskDomain + "/hc");
        }
    }
}
