// Stand-in for Unity's Android Java bridge (UnityEngine.AndroidJavaClass and AndroidJavaObject): every
// construction, field read and method call is recorded in AndroidJavaObject.Calls as Java-like text;
// nothing runs on a phone. A call returning an object gives a new object named after the call, a
// field of type string gives the field's qualified name, other results are default.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<string> Calls = new List<string>();

        readonly string name;

        public AndroidJavaObject(string className, params object[] args)
        {
            name = className;
            Calls.Add("new " + className + "(" + Join(args) + ")");
        }

        internal AndroidJavaObject(string name, bool record)
        {
            this.name = name;
        }

        public T GetStatic<T>(string fieldName)
        {
            Calls.Add(name + "." + fieldName);
            return Result<T>(name + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            string call = name + "." + methodName + "(" + Join(args) + ")";
            Calls.Add(call);
            return Result<T>(call);
        }

        public void Call(string methodName, params object[] args)
        {
            Calls.Add(name + "." + methodName + "(" + Join(args) + ")");
        }

        public override string ToString()
        {
            return name;
        }

        static T Result<T>(string text)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(text, false);
            if (typeof(T) == typeof(string)) return (T)(object)text;
            return default(T);
        }

        static string Join(object[] args)
        {
            if (args == null) return string.Empty;
            return string.Join(", ", System.Array.ConvertAll(args, a => a == null ? "null" : a.ToString()));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false)
        {
        }
    }
}
