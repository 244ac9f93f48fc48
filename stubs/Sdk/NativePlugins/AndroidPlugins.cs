// Stand-in for the game's native Android plugins called through AndroidJavaClass (DialogPlugin, settings, ScreenTools): dialogs answer with their first button.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Stubs
{
    public static class AndroidPlugins
    {
        private const string DialogPlugin = "io.briralix.pixel.dialogplugin.DialogPlugin";
        private const string SettingsPlugin = "com.europosit.settings.settings";
        private const string ScreenTools = "com.screen_tools.ScreenTools";

        // For the AndroidJavaClass stand-in: runs a static call on one of these plugin classes; false when the class is not one of them.
        public static bool TryCallStatic(string className, string methodName, object[] args, out object result)
        {
            result = null;
            switch (className + "." + methodName)
            {
                // (title, message, count, buttons, receiver object, receiver method)
                case DialogPlugin + ".ShowAlertDialog":
                    Ask("Popup", "alert \"" + args[0] + "\": " + args[1], (string[])args[3], (string)args[4], (string)args[5]);
                    return true;
                // (title, count, buttons, receiver object, receiver method)
                case DialogPlugin + ".ShowActionSheet":
                    Ask("ActionSheet", "\"" + args[0] + "\"", (string[])args[2], (string)args[3], (string)args[4]);
                    return true;
                case DialogPlugin + ".HidePreloader":
                    StubLog.Record("Popup", "hide preloader");
                    return true;
                case SettingsPlugin + ".OpenAppSettings":
                    StubLog.Record("Settings", "open app settings");
                    return true;
                case ScreenTools + ".getScreenDensity":
                    result = Screen.dpi / 160f;
                    return true;
            }
            return false;
        }

        // The user taps the first button; the answer comes back by UnitySendMessage on the next frame.
        private static void Ask(string who, string what, string[] buttons, string objectName, string methodName)
        {
            buttons = buttons ?? new string[0];
            StubLog.Record(who, what + " [" + string.Join(" | ", buttons) + "] -> " + (buttons.Length > 0 ? buttons[0] : "(no button)"));
            if (buttons.Length > 0)
            {
                SdkFrames.After(1, () => UnitySendMessage(objectName, methodName, "0"));
            }
        }

        // Calls the method (one string parameter) on the components of the active object of that name, as Unity's bridge does.
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            var target = GameObject.Find(objectName);
            if (target == null)
            {
                StubLog.Record("Android", "UnitySendMessage: no object " + objectName);
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var behaviour in target.GetComponents<MonoBehaviour>())
            {
                var method = behaviour.GetType().GetMethods(flags)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
                if (method != null)
                {
                    method.Invoke(behaviour, new object[] { message });
                    return;
                }
            }
            StubLog.Record("Android", "UnitySendMessage: no " + methodName + " on " + objectName);
        }
    }
}
