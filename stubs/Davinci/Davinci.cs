// Replacement for the maker's own helper library (Davinci), written from its callers: behaviours,
// engine-time alarms, unique components, JSON requests and replies, and a few extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using UniRx;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace Davinci
{
    /// <summary>An error reply of the game server, with its code.</summary>
    public class DavinciException : WWWErrorException
    {
        public DavinciException(int code, string rawErrorMessage, string text = null) : base(rawErrorMessage, text)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>A whole number from min to max, both included.</summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max + 1);
        }
    }
}

namespace Davinci.Extensions
{
    public static class ResultExtensions
    {
        public static List<object> ToList(this Dictionary<string, object> result, string key)
        {
            return (List<object>)result[key];
        }
    }
}

namespace Davinci.Unity
{
    public class MyMonoBehaviour : MonoBehaviour
    {
        public string Name { get { return gameObject.name; } }
    }

    public static class Alarm
    {
        /// <summary>Fires once after that many seconds of engine time.</summary>
        public static IObservable<Unit> timer(float seconds)
        {
            return UniRx.Observable.Timer(TimeSpan.FromSeconds(seconds)).Select(_ => Unit.Default);
        }
    }
}

namespace Davinci.Unity.Utils
{
    public class UniqueComponent<T> : Davinci.Unity.MyMonoBehaviour where T : MonoBehaviour, new()
    {
        /// <summary>The live T, else a new object holding one, kept across scene loads.</summary>
        public static T Instance
        {
            get
            {
                var live = UnityEngine.Object.FindObjectOfType<T>();
                if (live != null)
                {
                    return live;
                }
                var holder = new GameObject(typeof(T).Name);
                UnityEngine.Object.DontDestroyOnLoad(holder);
                return holder.AddComponent<T>();
            }
        }
    }
}

namespace Davinci.Unity.Extensions
{
    public static class SystemInfoExtensions
    {
        /// <summary>The device's details, as the server receives them.</summary>
        public static Hashtable ToHashtable()
        {
            return new Hashtable
            {
                { "DeviceModel", SystemInfo.deviceModel },
                { "DeviceName", SystemInfo.deviceName },
                { "DeviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier },
                { "OperatingSystem", SystemInfo.operatingSystem },
                { "ProcessorCount", SystemInfo.processorCount },
            };
        }
    }
}

namespace Davinci.Unity.Network
{
    public class HttpRequest
    {
        public HttpRequest(string url)
        {
            Url = url;
            Body = new Hashtable();
        }

        public string Url { get; private set; }

        public Hashtable Body { get; private set; }

        /// <summary>Posts Body as JSON; emits the WWW, failed or not, once its reply is in.</summary>
        public IObservable<WWW> Send()
        {
            return Rx.Defer(() => Rx.Return(new WWW(Url, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Body)),
                new Dictionary<string, string> { { "Content-Type", "application/json" } })));
        }
    }

    public class SuccessResponse
    {
        /// <summary>Reads the JSON reply; an error reply throws a DavinciException with the reply's ErrorCode.</summary>
        public SuccessResponse(WWW www)
        {
            Dictionary<string, object> reply = null;
            try
            {
                reply = ToObject(JsonDocument.Parse(www.text).RootElement) as Dictionary<string, object>;
            }
            catch (JsonException)
            {
            }
            if (www.error != null || reply == null)
            {
                object code;
                throw new DavinciException(reply != null && reply.TryGetValue("ErrorCode", out code) ? Convert.ToInt32(code) : 0,
                    www.error ?? "reply is not a JSON object", www.text);
            }
            Result = reply;
        }

        public Dictionary<string, object> Result { get; private set; }

        private static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
