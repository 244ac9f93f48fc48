/*
 * Shows a native Android action sheet offering photo or video sharing and turns the user's choice
 * into an ActionSheetResult. ShowSharePhotoVideoActionSheet makes sure a persistent host object
 * exists and stores the caller's callback in static state. It then asks the Java plugin to show
 * the sheet. The plugin answers through SharePhotoVideoActionSheetCallbackHandler, which passes
 * the result to that stored callback.
 */
using UnityEngine;
using System;

using Briralix.Localization;

namespace Briralix
{
    public class ActionSheetTool : MonoBehaviour
    {

        /// <summary>
        /// Created on first use and kept across scene loads, so its GameObject name stays valid as
        /// the target for the plugin's reply.
        /// </summary>
        private static ActionSheetTool s_instance;
        /// <summary>
        /// Only one callback is held at a time, so a new request replaces the previous caller's
        /// callback.
        /// </summary>
        private static Action<ActionSheetResult> Callback;


        private static void CreateInstance()
        {
            if (s_instance == null)
            {
                var go = new GameObject("ActionSheetTool");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<ActionSheetTool>();
            }
        }


        public static void ShowSharePhotoVideoActionSheet(Action<ActionSheetResult> callback)
        {
            CreateInstance();
            Callback = callback;
            using (AndroidJavaClass jc = new AndroidJavaClass("io.briralix.pixel.dialogplugin.DialogPlugin"))
            {
                // Arguments are the localized title, the button count 3, the three button labels,
                // the host object's name and the name of the handler method to call with the
                // chosen index.
                jc.CallStatic("ShowActionSheet",
                    LocalizationManager.GetValue(LocalizationKey.share_as),
                    3, new string[] { LocalizationManager.GetValue(LocalizationKey.photo), LocalizationManager.GetValue(LocalizationKey.video), LocalizationManager.GetValue(LocalizationKey.no_button) },
                    s_instance.name, "SharePhotoVideoActionSheetCallbackHandler");
            }
        }


        public void SharePhotoVideoActionSheetCallbackHandler(string buttonIndex)
        {
            // The index arrives as a string, and the order matches the labels sent above. "0"
            // means photo and "1" means video, while any other value, including the third button,
            // counts as cancel.
            switch(buttonIndex)
            {
                case "0":
                    Callback.SafeInvoke(ActionSheetResult.Photo);
                    break;
                case "1":
                    Callback.SafeInvoke(ActionSheetResult.Video);
                    break;
                default:
                    Callback.SafeInvoke(ActionSheetResult.Cancel);
                    break;
            }
        }


        public static void ForceClose()
        {
            Callback.SafeInvoke(ActionSheetResult.Cancel);
        }
    }
}
