using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// The component of type T on the same object; throws, naming the type and the object, when
    /// there is none.
    /// </summary>
    public static T GetRequiredComponent<T>(this Component component)
    {
        T found = component.GetComponent<T>();
        if (found == null)
        {
            throw new MissingComponentException(typeof(T).Name + " is required on " + component.name);
        }

        return found;
    }

    /// <summary>
    /// The component of type T on the object or its active children; throws, naming the type and
    /// the object, when there is none.
    /// </summary>
    public static T GetRequiredComponentInChildren<T>(this Component component)
    {
        T found = component.GetComponentInChildren<T>();
        if (found == null)
        {
            throw new MissingComponentException(typeof(T).Name + " is required in the children of " + component.name);
        }

        return found;
    }
}
