// Stand-in for the Unity engine's Java bridge (UnityEngine.AndroidJavaClass) and the player's
// UnityPlayer.UnitySendMessage, which can't be had here. A Java class is found as the C# class
// of the same full name; a message sent back to the engine reaches its object on the next frame.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        private readonly Type type;

        /// <summary>Throws when no class of that name is loaded, as the engine does for a Java
        /// class it can't find.</summary>
        public AndroidJavaClass(string className)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            method.Invoke(null, args);
        }
    }
}

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            UnityEngine.Engine.QueueMessage(gameObjectName, methodName, message);
        }
    }
}
