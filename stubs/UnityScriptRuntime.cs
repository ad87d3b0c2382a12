// Stand-in for the UnityScript / Boo runtime libraries (UnityScript.Lang.dll, Boo.Lang.dll) that Unity
// shipped for JavaScript/Boo scripts: only the pieces the game's scripts call, with the same behaviour.
using System;
using System.Collections;
using System.Globalization;

namespace UnityScript.Lang
{
    // UnityScript's dynamic JavaScript-style array: a list of objects.
    public class Array : CollectionBase
    {
        public Array() { }

        public Array(IEnumerable items)
        {
            if (items != null)
                foreach (object item in items) InnerList.Add(item);
        }

        public static implicit operator Array(System.Array array) => array == null ? null : new Array(array);

        public int length => InnerList.Count;

        public object this[int index]
        {
            get => InnerList[index];
            set => InnerList[index] = value;
        }

        public void Add(object value) => InnerList.Add(value);

        public int Push(object value)
        {
            InnerList.Add(value);
            return InnerList.Count;
        }

        public int push(object value) => Push(value);

        public object Pop()
        {
            int last = InnerList.Count - 1;
            object value = InnerList[last];
            InnerList.RemoveAt(last);
            return value;
        }

        public int Unshift(object value)
        {
            InnerList.Insert(0, value);
            return InnerList.Count;
        }

        // Compares as UnityScript's == does: a destroyed Unity object equals null.
        public void Remove(object value)
        {
            for (int i = 0; i < InnerList.Count; i++)
                if (InnerList[i] == null ? value == null : InnerList[i].Equals(value)) { InnerList.RemoveAt(i); return; }
        }

        public string join(string separator)
        {
            string[] parts = new string[InnerList.Count];
            for (int i = 0; i < parts.Length; i++) parts[i] = InnerList[i]?.ToString();
            return string.Join(separator, parts);
        }

        public System.Array ToBuiltin(Type type) => InnerList.ToArray(type);

        public override string ToString() => join(",");

        protected override void OnValidate(object value) { }
    }

    public static class UnityBuiltins
    {
        public static float parseFloat(string value) => float.Parse(value, CultureInfo.InvariantCulture);
    }

    public static class UnityRuntimeServices
    {
        // Lists of value types (and UnityScript arrays) get an enumerator that Update can write back through.
        public static IEnumerator GetEnumerator(object obj)
        {
            if (obj == null) return System.Array.Empty<object>().GetEnumerator();
            if (obj is Array || (obj is System.Array array && array.GetType().GetElementType().IsValueType))
                return new ListUpdateableEnumerator((IList)obj);
            if (obj is IEnumerable enumerable) return enumerable.GetEnumerator();
            if (obj is IEnumerator enumerator) return enumerator;
            throw new ArgumentException("Cannot iterate over " + obj.GetType() + ".");
        }

        // Emitted after a foreach variable is assigned: stores the (possibly changed) value back into the list.
        public static void Update(IEnumerator e, object newValue)
        {
            if (e is ListUpdateableEnumerator list) list.Update(newValue);
        }

        private sealed class ListUpdateableEnumerator : IEnumerator
        {
            private readonly IList list;
            private int current = -1;

            public ListUpdateableEnumerator(IList list) { this.list = list; }

            public object Current => list[current];

            public bool MoveNext() => ++current < list.Count;

            public void Reset() => current = -1;

            public void Update(object newValue) => list[current] = newValue;
        }
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string lhs, string rhs) => string.Concat(lhs, rhs);

        public static string op_Addition(string lhs, object rhs) => string.Concat(lhs, rhs);

        public static string op_Addition(object lhs, string rhs) => string.Concat(lhs, rhs);

        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (lhs == rhs) return true;
            if (lhs == null || rhs == null) return false;
            if (IsNumber(lhs) && IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
            return lhs.Equals(rhs);
        }

        private static bool IsNumber(object value) => value is sbyte || value is byte || value is short || value is ushort
            || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
    }
}
