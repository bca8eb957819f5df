// Stand-in for the VK plug-in's VkApi: signs in the user of vk_user.json and answers API calls from that file in VK's JSON shape.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using com.playGenesis.VkUnityPlugin.MiniJSON;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class VkApi : MonoBehaviour
    {
        private const string TokenKey = "vk.user_id";

        private static VkApi instance;
        private static Dictionary<string, object> data;
        private static int requestId;

        private VKToken token;

        public event Action LoggedIn;

        public event Action LoggedOut;

        // The first access makes the service; VkApi components placed in scenes stay idle.
        public static VkApi VkApiInstance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("VkApi");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<VkApi>();
                    string saved = PlayerPrefs.GetString(TokenKey, "");
                    if (saved != "")
                    {
                        instance.token = new VKToken { user_id = saved };
                    }
                }
                return instance;
            }
        }

        public static VKToken CurrentToken
        {
            get { return VkApiInstance.token; }
        }

        public bool IsUserLoggedIn
        {
            get { return token != null; }
        }

        public void Login()
        {
            // Signs in at once and raises LoggedIn before returning, while the plug-in's Login
            // hands over to VK's authorization and raises LoggedIn only after the user has signed
            // in there.
            token = new VKToken { user_id = User()["id"].ToString() };
            PlayerPrefs.SetString(TokenKey, token.user_id);
            PlayerPrefs.Save();
            if (LoggedIn != null)
            {
                LoggedIn();
            }
        }

        public void Logout()
        {
            token = null;
            PlayerPrefs.SetString(TokenKey, "");
            PlayerPrefs.Save();
            if (LoggedOut != null)
            {
                LoggedOut();
            }
        }

        public void Call(VKRequest request)
        {
            string[] parts = request.url.Split(new[] { '?' }, 2);
            var query = new Dictionary<string, string>();
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    query[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                }
            }
            object response = token == null
                ? Fail(request, 5, "User authorization failed: no access_token passed.")
                : Answer(request, parts[0], query);
            if (response != null)
            {
                request.response = JsonSerializer.Serialize(new Dictionary<string, object> { { "response", response } });
            }
            // The callback runs before Call returns; the plug-in sends the request to VK over the
            // network and calls back only when the answer arrives.
            if (request.CallBackFunction != null)
            {
                request.CallBackFunction(request);
            }
        }

        private object Answer(VKRequest request, string method, Dictionary<string, string> query)
        {
            string value;
            string[] fields = query.TryGetValue("fields", out value) ? value.Split(',') : new string[0];
            var friends = ((List<object>)Data()["friends"]).Cast<Dictionary<string, object>>().ToList();
            switch (method)
            {
                case "users.get":
                    var everyone = new[] { User() }.Concat(friends).ToList();
                    var ids = query.TryGetValue("user_ids", out value) && value != "" ? value.Split(',') : new[] { token.user_id };
                    var users = ids.Select(id => everyone.FirstOrDefault(u => u["id"].ToString() == id))
                        .Where(u => u != null).Select(u => Shape(u, fields)).ToList();
                    return users.Count > 0 ? (object)users : Fail(request, 113, "Invalid user id");
                case "apps.getFriendsList":
                    int count = query.TryGetValue("count", out value) ? int.Parse(value) : 20;
                    bool extended = query.TryGetValue("extended", out value) && value == "1";
                    var items = friends.Take(count).Select(f => extended ? (object)Shape(f, fields) : f["id"]).ToList();
                    return new Dictionary<string, object> { { "count", friends.Count }, { "items", items } };
                case "apps.sendRequest":
                    if (!query.TryGetValue("user_id", out value) || !friends.Any(f => f["id"].ToString() == value))
                    {
                        return Fail(request, 100, "One of the parameters specified was missing or invalid: user_id");
                    }
                    return ++requestId;
                case "groups.join":
                    if (!query.TryGetValue("group_id", out value) || value == "")
                    {
                        return Fail(request, 100, "One of the parameters specified was missing or invalid: group_id");
                    }
                    return 1;
                default:
                    return Fail(request, 3, "Unknown method passed");
            }
        }

        private static Dictionary<string, object> Shape(Dictionary<string, object> user, string[] fields)
        {
            var shaped = new Dictionary<string, object>();
            foreach (string key in new[] { "id", "first_name", "last_name" }.Concat(fields))
            {
                object value;
                if (user.TryGetValue(key, out value))
                {
                    // Photos are images on the game's server stand-in, whose address is a setting.
                    string path = value as string;
                    shaped[key] = path != null && path.StartsWith("/")
                        ? IPSettings.BillingAddress + ":" + IPSettings.BillingPort + path
                        : value;
                }
            }
            return shaped;
        }

        private static object Fail(VKRequest request, int code, string message)
        {
            request.error = new Error { error_code = code.ToString(), error_msg = message };
            var error = new Dictionary<string, object> { { "error_code", code }, { "error_msg", message } };
            request.response = JsonSerializer.Serialize(new Dictionary<string, object> { { "error", error } });
            return null;
        }

        private static Dictionary<string, object> User()
        {
            return (Dictionary<string, object>)Data()["user"];
        }

        private static Dictionary<string, object> Data()
        {
            if (data == null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, "vk_user.json");
                if (!File.Exists(path))
                {
                    path = Path.Combine(Path.GetDirectoryName(typeof(VkApi).Assembly.Location), "vk_user.json");
                }
                data = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path));
            }
            return data;
        }
    }
}
