// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable):
// a Java class name finds the C# stand-in marked [JavaClass] with that name (or its simple name, the
// part after the last dot) in this folder, and its members are called by name. An unknown class
// throws AndroidJavaException, as Java would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>Marks the C# stand-in for a Java class, by full or simple name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public readonly string Name;
        public JavaClassAttribute(string name) { Name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        static Dictionary<string, Type> s_Classes;
        readonly Type m_Type;
        readonly object m_Object;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Type = FindClass(className);
            m_Object = Construct(m_Type, args);
        }

        protected AndroidJavaObject(string className, bool staticOnly) { m_Type = FindClass(className); }

        internal AndroidJavaObject(object instance)
        {
            m_Object = instance;
            m_Type = instance.GetType();
        }

        /// <summary>The stand-in instance behind this reference.</summary>
        public object Instance { get { return m_Object; } }

        static Type FindClass(string name)
        {
            if (s_Classes == null)
            {
                s_Classes = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        var attr = (JavaClassAttribute)t.GetCustomAttributes(typeof(JavaClassAttribute), false).FirstOrDefault();
                        if (attr != null) s_Classes[attr.Name] = t;
                    }
                }
            }
            Type type;
            if (!s_Classes.TryGetValue(name, out type) && !s_Classes.TryGetValue(name.Substring(name.LastIndexOf('.') + 1), out type)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
            return type;
        }

        static object[] Unwrap(object[] args)
        {
            return (args ?? new object[0]).Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).m_Object : a).ToArray();
        }

        static object Construct(Type type, object[] args)
        {
            object[] a = Unwrap(args);
            // The constructor is chosen by argument count alone, unlike Unity, which finds the
            // Java constructor by a signature built from the arguments' types.
            var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == a.Length);
            if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: <init> of " + type.Name);
            return Call(() => ctor.Invoke(a));
        }

        static object Call(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) { Engine.Rethrow(e.InnerException); return null; }
        }

        object Invoke(string method, bool isStatic, object[] args)
        {
            object[] a = Unwrap(args);
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            // Picks the first public method with this name and argument count, ignoring argument
            // types, unlike Unity, which builds a JNI signature from the arguments to find the
            // Java method.
            var m = m_Type.GetMethods(flags).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == a.Length);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + method);
            return Call(() => m.Invoke(isStatic ? null : m_Object, a));
        }

        static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value as AndroidJavaObject ?? new AndroidJavaObject(value));
            if (value is T) return (T)value;
            return (T)System.Convert.ChangeType(value, typeof(T));
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
        public T Call<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, false, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, true, args)); }

        public T GetStatic<T>(string fieldName)
        {
            var p = m_Type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (p != null) return Convert<T>(p.GetValue(null));
            var f = m_Type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (f == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
            return Convert<T>(f.GetValue(null));
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, where Dispose releases the global reference to the
        /// Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
