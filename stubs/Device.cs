// Stand-in for the Android device: AndroidJavaClass and AndroidJavaObject print each call with
// its arguments; what a call returns is named after the call.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) => this.className = className;

        public void Call(string methodName, params object[] args) => Print(methodName, args);

        /// <summary>
        /// Unlike Unity, which calls into Java, this stub only prints the call and returns a string
        /// or new object named after it.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) => Make<T>(Print(methodName, args));

        public T CallStatic<T>(string methodName, params object[] args) => Make<T>(Print(methodName, args));

        public T GetStatic<T>(string fieldName) => Make<T>(className + "." + fieldName);

        string Print(string methodName, object[] args)
        {
            string call = $"{className}.{methodName}({string.Join(", ", args.Select(a => a?.ToString()))})";
            Console.WriteLine("Android " + call);
            return call;
        }

        static T Make<T>(string name) =>
            typeof(T) == typeof(string) ? (T)(object)name : (T)(object)new AndroidJavaObject(name);

        public override string ToString() => className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
