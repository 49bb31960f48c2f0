// Stand-in for Unity: logging, paths, keyboard input, forms, colours and the inspector's headers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public static class Application
    {
        /// <summary>The folder the program runs in.</summary>
        public static string dataPath => Directory.GetCurrentDirectory();
    }

    public enum KeyCode { Tab, LeftShift, RightShift, Return, KeypadEnter }

    /// <summary>The keys that the host holds down for the current frame.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Motor.Teclas.Contains(key);
        /// <summary>
        /// Unlike Unity, where GetKey stays true while a key is held, this stub answers from the
        /// same one-frame set as GetKeyDown.
        /// </summary>
        public static bool GetKey(KeyCode key) => Motor.Teclas.Contains(key);
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => campos.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
