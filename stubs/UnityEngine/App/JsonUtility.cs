// Stand-in for UnityEngine JsonUtility: Unity's field rules (public or [SerializeField], not [NonSerialized]) over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : Fill(json, type, null);

        static object Fill(string json, Type type, object target)
        {
            using var doc = JsonDocument.Parse(json);
            return Read(doc.RootElement, type, target);
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType) chain.Insert(0, b);
            foreach (var b in chain)
                foreach (var f in b.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static object Read(JsonElement e, Type t, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
                return e.TryGetInt64(out long l) ? Convert.ChangeType(l, t) : Convert.ChangeType(e.GetDouble(), t);
            var elem = ElementType(t);
            if (elem != null)
            {
                var items = new List<object>();
                foreach (var item in e.EnumerateArray()) items.Add(Read(item, elem, null));
                IList list = t.IsArray ? Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                    if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            // A MonoBehaviour or ScriptableObject type still gets an instance here, through its
            // parameterless constructor or left uninitialized. Unity's FromJson throws an
            // ArgumentException for types derived from those.
            object obj = existing ?? (t.GetConstructor(Type.EmptyTypes) != null || t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t));
            foreach (var f in Fields(t))
                if (e.TryGetProperty(f.Name, out var v))
                    f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
            return obj;
        }
    }
}
