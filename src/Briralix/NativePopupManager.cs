/*
 * Calls static methods of an Android Java plugin to show alert dialogs, hide a preloader and
 * request a review. ShowPopup sends the localized title, message and button labels, with the name
 * of a persistent receiver object and of its handler method. PopupCallbackHandler takes a button
 * index as a string and runs the action stored at that position. The actions and the receiver are
 * static, so only the latest popup's actions can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briralix.Localization;
using UnityEngine;

namespace Briralix
{
    public class NativePopupManager
    {
        private const string PluginClassName = "io.briralix.pixel.dialogplugin.DialogPlugin";

        private static Action[] _actions;
        private static PopupCallbackReceiver _receiver;

        public void ShowPopup(LocalizationKey title, LocalizationKey message, LocalizationKey button = LocalizationKey.ok,
            Action callback = null, Dictionary<LocalizationKey, Action> dict = null)
        {
            if (dict == null)
            {
                // Without a dictionary the popup has one button, OK by default, and that button
                // runs the given callback.
                dict = new Dictionary<LocalizationKey, Action> { { button, callback } };
            }

            if (_receiver == null)
            {
                var receiverObject = new GameObject("NativePopupManager");
                UnityEngine.Object.DontDestroyOnLoad(receiverObject);
                _receiver = receiverObject.AddComponent<PopupCallbackReceiver>();
            }

            // Keys and values come from the same dictionary, so label i matches action i.
            _actions = dict.Values.ToArray();
            var buttons = dict.Keys.Select(LocalizationManager.GetValue).ToArray();

            using (var plugin = new AndroidJavaClass(PluginClassName))
            {
                plugin.CallStatic("ShowAlertDialog", LocalizationManager.GetValue(title),
                    LocalizationManager.GetValue(message), buttons.Length, buttons, _receiver.name,
                    "PopupCallbackHandler");
            }
        }

        public void HidePreloader()
        {
            using (var plugin = new AndroidJavaClass(PluginClassName))
            {
                plugin.CallStatic("HidePreloader");
            }
        }

        public void RequestReview()
        {
            using (var plugin = new AndroidJavaClass(PluginClassName))
            {
                plugin.CallStatic("RequestReview");
            }
        }

        private class PopupCallbackReceiver : MonoBehaviour
        {
            public void PopupCallbackHandler(string buttonIndex)
            {
                // Indices that don't parse or fall outside the stored actions are ignored.
                if (_actions != null && int.TryParse(buttonIndex, out var index) && index >= 0 && index < _actions.Length)
                {
                    _actions[index].SafeInvoke();
                }
            }
        }
    }
}
