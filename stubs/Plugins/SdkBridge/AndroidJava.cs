// Stands in for the engine's Android bridge: no device exists, so calls answer plainly through the "sdk_listener" object.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        // Pay answers failure (errcode 12), product queries fail, a sign-in request (login) answers with
        // the uid it was given (a fixed one when given none, as the SDK then signs in its own user), logout answers done (errcode 9), share answers shared (errcode 200);
        // getIdfa answers the device id, made once and kept in a file of the run folder; runOnUiThread runs its runnable at once; anything else prints one line.
        public void Call(string methodName, params object[] args)
        {
            string arg = args.Length > 0 && args[0] != null ? args[0].ToString() : string.Empty;
            switch (methodName)
            {
                case "runOnUiThread":
                    ((AndroidJavaRunnable)args[0])();
                    break;
                case "pay":
                case "payWeChat":
                    Answer("onPayFinished", JsonConvert.SerializeObject(new { errcode = 12, result = arg }));
                    break;
                case "queryProducts":
                    Answer("FailQueryProductsResult", arg);
                    break;
                case "logout":
                    Answer("onLogoutResult", JsonConvert.SerializeObject(new { errcode = 9, result = arg }));
                    break;
                case "share":
                    Answer("onShareResult", JsonConvert.SerializeObject(new { errcode = 200, result = arg }));
                    break;
                case "login":
                    // The game reporting its own account login (the uid it already holds) is no sign-in request.
                    if (arg.Length > 0 && arg == PlayerData.Instance.uid) goto default;
                    Answer("onLoginResult", JsonConvert.SerializeObject(new { errcode = 4, result = new { uid = arg.Length > 0 ? arg : "sdkuser", uname = arg.Length > 0 ? arg : "sdkuser" } }));
                    break;
                case "getIdfa":
                    string idFile = System.IO.Path.Combine(Application.persistentDataPath, "device_id.txt");
                    if (!System.IO.File.Exists(idFile)) System.IO.File.WriteAllText(idFile, Guid.NewGuid().ToString("N"));
                    string id = System.IO.File.ReadAllText(idFile);
                    // Answered on a later frame, as the device's messages come: the listener is made after this call.
                    Loom.Reset();
                    Loom.QueueOnMainThread(() => Answer("onIdfa", id));
                    break;
                default:
                    Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + arg + "): no device");
                    break;
            }
        }

        static void Answer(string message, string json)
        {
            GameObject listener = GameObject.Find("sdk_listener");
            if (listener == null)
            {
                Debug.Log("AndroidJavaObject: no sdk_listener for " + message);
                return;
            }
            listener.SendMessage(message, json);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }

        // A static object field (such as the current activity) is a plain object named after it;
        // other fields read their default.
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            }
            Debug.Log("AndroidJavaClass " + className + "." + fieldName + ": no device");
            return default(T);
        }
    }
}
