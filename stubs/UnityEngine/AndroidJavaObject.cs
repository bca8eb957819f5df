// Stands in for the Unity engine: AndroidJavaObject records the calls made on it and does nothing else.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(methodName);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            calls.Add(methodName);
            return default(ReturnType);
        }
    }
}
