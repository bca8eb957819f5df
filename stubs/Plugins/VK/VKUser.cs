// Stand-in for the VK plug-in's VKUser: a user as VK's API returns it.
using System;
using System.Collections.Generic;

namespace com.playGenesis.VkUnityPlugin
{
    public class VKUser
    {
        public long id;
        public string first_name;
        public string last_name;
        public string nickname;
        public string photo_50;
        public string photo_200;

        public static VKUser Deserialize(object user)
        {
            var d = (Dictionary<string, object>)user;
            Func<string, string> text = key => d.TryGetValue(key, out object v) && v != null ? v.ToString() : null;
            return new VKUser
            {
                id = Convert.ToInt64(d["id"]),
                first_name = text("first_name"),
                last_name = text("last_name"),
                nickname = text("nickname"),
                photo_50 = text("photo_50"),
                photo_200 = text("photo_200")
            };
        }
    }
}
