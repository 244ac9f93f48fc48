// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass (Unity's Java bridge): answers as an Android phone would.
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
            if (className == "android.util.DisplayMetrics")
            {
                _fields["density"] = Screen.dpi / 160f;
                _fields["widthPixels"] = Screen.width;
                _fields["heightPixels"] = Screen.height;
            }
        }

        public string ClassName { get; }

        public T Get<T>(string fieldName)
        {
            // A field that was never set gives default in this stub, whereas Unity's bridge throws
            // when the Java object has no such field.
            return _fields.TryGetValue(fieldName, out var value) ? (T)Convert.ChangeType(value, typeof(T)) : default;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getApplicationContext":
                    return (T)(object)new AndroidJavaObject("android.content.Context");
                case "getResources":
                    return (T)(object)new AndroidJavaObject("android.content.res.Resources");
                case "getDisplayMetrics":
                    return (T)(object)new AndroidJavaObject("android.util.DisplayMetrics");
            }

            // Apart from the three names above, no Java method runs in this stub: the call is only
            // logged and default is returned.
            StubLog.Record("Android", ClassName + "." + methodName);
            return default;
        }

        public T GetStatic<T>(string fieldName)
        {
            switch (ClassName + "." + fieldName)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return (T)(object)new AndroidJavaObject("android.app.Activity");
                case "android.os.Build$VERSION.SDK_INT":
                    // This stub gives a fixed API level of 30, whereas on a device this is that
                    // device's own API level.
                    return (T)(object)30;
            }

            return default;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            CallStatic<object>(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (AndroidPlugins.TryCallStatic(ClassName, methodName, args, out var result))
            {
                return result == null ? default : (T)Convert.ChangeType(result, typeof(T));
            }

            StubLog.Record("Android", ClassName + "." + methodName + "(" + string.Join(", ", args) + ")");
            return ClassName == "android.os.Process" && methodName == "myPid" ? (T)(object)1 : default;
        }

        /// <summary>
        /// This stub holds no Java reference, so Dispose releases nothing, whereas in Unity it
        /// frees the underlying Java object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
