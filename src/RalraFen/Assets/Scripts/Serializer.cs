/*
 * Saves and loads one object of type T as a binary file. Loading is limited by SaveFileBinder to
 * the types reachable from T. When built, the binder walks T's element types, generic arguments
 * and instance fields once, and BindToType then refuses any type name in the file outside that
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Serializer
{
    public static T Load<T>(string filename) where T : class
    {
        if (File.Exists(filename))
        {
            try
            {
                using (var file = File.OpenRead(filename))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Binder = new SaveFileBinder(typeof(T));
                    // Yields null rather than throwing when the file holds a different type.
                    return formatter.Deserialize(file) as T;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including a type refused by the binder, is logged and turned into a
                // null result.
                Debug.Log(ex.Message);
            }
        }

        return null;
    }

    public static void Save<T>(string filename, T data) where T : class
    {
        using (var file = System.IO.File.OpenWrite(filename))
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(file, data);
        }
    }
}

// Lets a save file name only the types that the saved class holds (the types of its fields, and of theirs), so that a changed
// file cannot make the formatter create any other object.
public class SaveFileBinder : SerializationBinder
{
    private readonly HashSet<Type> allowedTypes = new HashSet<Type>();

    public SaveFileBinder(Type savedType)
    {
        Allow(savedType);
    }

    private void Allow(Type type)
    {
        // HashSet.Add returns false for a type already seen, which ends the recursion on cyclic or
        // shared types.
        if (!allowedTypes.Add(type))
        {
            return;
        }

        if (type.IsArray)
        {
            Allow(type.GetElementType());
        }

        foreach (var argument in type.GetGenericArguments())
        {
            Allow(argument);
        }

        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            Allow(field.FieldType);
        }
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
        // Type.GetType returns null for a name it cannot resolve, and that name is refused like
        // any other unknown type.
        var type = Type.GetType(typeName + ", " + assemblyName);

        if (type == null || !allowedTypes.Contains(type))
        {
            throw new SerializationException("Type not allowed in a save file: " + typeName);
        }

        return type;
    }
}
