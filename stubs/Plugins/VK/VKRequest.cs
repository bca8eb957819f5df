// Stand-in for the VK plug-in's request, error and token types.
using System;

namespace com.playGenesis.VkUnityPlugin
{
    public class VKRequest
    {
        public string url;
        public Action<VKRequest> CallBackFunction;
        public string response;
        public Error error;
    }

    public class Error
    {
        public string error_code;
        public string error_msg;
    }

    public class VKToken
    {
        public string user_id;
    }
}
