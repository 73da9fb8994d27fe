// Stand-in for Java.Lang and Java.Lang.Reflect (Mono.Android): the Java object base with its
// boxing conversions, Class/Method/Field reflection over the stand-in types (a Java method that
// Android hides maps to a non-public member), the boxed Boolean/Integer, and the exceptions caught.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    /// <summary>
    /// GetClass in Java returns the same Class object on every call, but this stub's Class property
    /// builds a new Class each time, so two results compare equal only if Class defines equality,
    /// which it does not here.
    /// </summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Class Class
        {
            get { return Class.FromType(GetType()); }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(bool value)
        {
            return new Boolean(value);
        }

        public static implicit operator Object(int value)
        {
            return new Integer(value);
        }

        public static explicit operator bool(Object value)
        {
            return ((Boolean)value).Value;
        }
    }

    public interface ICharSequence
    {
    }

    public sealed class Boolean : Object
    {
        internal Boolean(bool value)
        {
            Value = value;
        }

        internal bool Value { get; }

        public static Class Type
        {
            get { return Class.FromType(typeof(bool)); }
        }

        public override string ToString()
        {
            return Value ? "true" : "false";
        }
    }

    public sealed class Integer : Object
    {
        private readonly int _value;

        internal Integer(int value)
        {
            _value = value;
        }

        public static Class Type
        {
            get { return Class.FromType(typeof(int)); }
        }

        public int IntValue()
        {
            return _value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }

    public sealed class Class : Object
    {
        private const BindingFlags AnyMember = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private Class(System.Type type)
        {
            ClrType = type;
        }

        internal System.Type ClrType { get; }

        public static Class FromType(System.Type type)
        {
            return new Class(type);
        }

        public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes)
        {
            return FindMethod(name, parameterTypes, AnyMember | BindingFlags.DeclaredOnly);
        }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            // Java's getMethod finds only public methods, but this stub passes AnyMember, so it
            // also finds non-public ones.
            return FindMethod(name, parameterTypes, AnyMember);
        }

        public Reflect.Field GetDeclaredField(string name)
        {
            // Java's getDeclaredField matches the name with case, but this stub ignores case, and
            // it throws System.MissingFieldException where Java throws NoSuchFieldException.
            FieldInfo field = ClrType.GetFields(AnyMember | BindingFlags.DeclaredOnly)
                .FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (field == null)
            {
                throw new MissingFieldException(ClrType.FullName, name);
            }
            return new Reflect.Field(field);
        }

        // Java names are lowerCamelCase, the stand-ins' members PascalCase: names match ignoring case.
        private Reflect.Method FindMethod(string name, Class[] parameterTypes, BindingFlags flags)
        {
            System.Type[] wanted = (parameterTypes ?? new Class[0]).Select(c => c.ClrType).ToArray();
            MethodInfo method = ClrType.GetMethods(flags).FirstOrDefault(m =>
                string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)
                && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(wanted));
            if (method == null)
            {
                // An absent method throws System.MissingMethodException here, where Java throws
                // NoSuchMethodException.
                throw new MissingMethodException(ClrType.FullName, name);
            }
            return new Reflect.Method(method);
        }

        public override string ToString()
        {
            return "class " + ClrType.FullName;
        }
    }

    public class IllegalStateException : System.Exception
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : System.Exception
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        private readonly MethodInfo _method;

        internal Method(MethodInfo method)
        {
            _method = method;
        }

        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
        {
            object[] clrArgs = (args ?? new Java.Lang.Object[0]).Select(Unbox).ToArray();
            object result;
            try
            {
                // Java's invoke needs setAccessible(true) for a non-public method and wraps what
                // the target throws in InvocationTargetException; this stub makes no access check
                // and rethrows the inner exception itself.
                result = _method.Invoke(_method.IsStatic ? null : obj, clrArgs);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            return Box(result);
        }

        private static object Unbox(Java.Lang.Object value)
        {
            if (value is Java.Lang.Boolean b)
            {
                return b.Value;
            }
            if (value is Java.Lang.Integer i)
            {
                return i.IntValue();
            }
            return value;
        }

        private static Java.Lang.Object Box(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case bool b:
                    return b;
                case int i:
                    return i;
                case Java.Lang.Object o:
                    return o;
                default:
                    throw new InvalidCastException("No Java form for " + value.GetType());
            }
        }
    }

    public sealed class Field : Java.Lang.Object
    {
        private readonly FieldInfo _field;

        internal Field(FieldInfo field)
        {
            _field = field;
        }

        public int GetInt(Java.Lang.Object obj)
        {
            // Java's getInt makes an access check; this stub does not.
            return Convert.ToInt32(_field.GetValue(_field.IsStatic ? null : obj));
        }
    }
}
