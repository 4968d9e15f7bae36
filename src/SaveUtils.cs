/*
 * Stores and reads game data as files under Application.persistentDataPath, either as
 * BinaryFormatter output or as raw JSON text. Load hands the formatter a binder built from the
 * requested type. A file that holds any type outside that set makes deserialization throw a
 * SerializationException, so Load returns nothing. Both load methods return the caller's default
 * when the file is absent and do not write it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveUtils
{
    public static void Save(string fileName, object savingObject)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);

        // FileMode.Create truncates an existing file, so each save replaces the previous one.
        using (FileStream fileStream = File.Open(fullPath, FileMode.Create))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(fileStream, savingObject);
        }
    }

    public static T Load<T>(string fileName, T defaultObject)
    {
        T loadedObject;
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);

        if (File.Exists(fullPath))
        {
            using (FileStream fileStream = File.Open(fullPath, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SavedTypesBinder(typeof(T));
                // A stored root object of another admitted type, such as a field's type, fails
                // this cast.
                loadedObject = (T) bf.Deserialize(fileStream);
            }
        }
        else
        {
            loadedObject = defaultObject;
        }

        return loadedObject;
    }

    public static void SaveJSON(string fileName, string dataJson)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);
        File.WriteAllText(fullPath, dataJson);
    }

    public static string LoadJSON(string fileName, string defautJson)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);
        // The text is returned exactly as read, with no JSON check.
        return File.Exists(fullPath) ? File.ReadAllText(fullPath) : defautJson;
    }

    public static void Delete(string fileName)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);
        // File.Delete does not throw when the file is missing.
        File.Delete(fullPath);
    }

    /// <summary>
    /// Lets a save hold only the loaded type and what its serialized fields hold, so a replaced
    /// file cannot make the formatter build objects of any other type.
    /// </summary>
    private class SavedTypesBinder : SerializationBinder
    {
        private readonly HashSet<Type> types = new HashSet<Type>();

        public SavedTypesBinder(Type type)
        {
            Add(type);
        }

        private void Add(Type type)
        {
            // The HashSet add doubles as a visited check, so duplicate or self-referencing types
            // end the recursion.
            if (type == null || !types.Add(type)) return;

            Add(type.GetElementType());
            foreach (Type argument in type.GetGenericArguments()) Add(argument);

            // Walks up the base classes with DeclaredOnly so that each ancestor's private fields
            // are included once.
            for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
            {
                foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                                BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only declared field types are admitted. An object of a derived type stored
                    // in a field typed as a base class or interface therefore fails, unless that
                    // type is admitted by another route. [NonSerialized] fields are skipped.
                    if (!field.IsNotSerialized) Add(field.FieldType);
                }
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolves the type by its assembly-qualified name; a name that does not resolve is
            // rejected as well.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !types.Contains(type))
            {
                throw new SerializationException("A save cannot hold " + typeName);
            }

            return type;
        }
    }
}
