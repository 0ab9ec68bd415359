// Stand-in for Unity's engine (UnityEngine): the Android bridge. The static "currentActivity" is
// the device's activity; each call on it is printed with its arguments. No ad, CMS or reminder
// service answers by itself: their answers are messages that the player's user sends. Not
// Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public void Call(string methodName, params object[] args)
        {
            var shown = new List<string>();
            foreach (object a in args) shown.Add(a is string s ? "\"" + s + "\"" : a.ToString());
            Engine.Out.WriteLine("[native] " + methodName + "(" + string.Join(", ", shown) + ")");
        }

        public FieldType GetStatic<FieldType>(string fieldName) where FieldType : AndroidJavaObject, new()
        {
            return new FieldType();
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
