using System;
using UnityEngine;

/// <summary>
/// Display of the ScriptableObject parameters in place in the editor
/// </summary>
public class DisplayScriptableObjectPropertiesAttribute : PropertyAttribute { }

/// <summary>
/// Edit the ScriptableObject settings inline in the editor
/// </summary>
public class EditScriptableAttribute : PropertyAttribute { }

/// <summary>
/// Name the header of the collection element in the editor
/// </summary>
public class ElementNameAttribute : PropertyAttribute { }
/// <summary>
/// The selection of multiple values ​​in the form of Enum in the editor
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute { }

/// <summary>
/// The ability to move elements in the editor (used only in combination with ElementNameAttribute)
/// </summary>
public class ReorderableAttribute : PropertyAttribute
{
    /// <summary>
    /// Text shown as the header of each element in the reorderable list; empty means no custom
    /// header.
    /// </summary>
    public string ElementHeader { get; protected set; }
    public bool HeaderZeroIndex { get; protected set; }
    public bool ElementSingleLine { get; protected set; }

    /// <summary>
    /// The parameterless form leaves the header empty and numbering starting at one, unlike the
    /// other constructor whose default is zero-based.
    /// </summary>
    public ReorderableAttribute() {
        ElementHeader = String.Empty;
        HeaderZeroIndex = false;
        ElementSingleLine = false;
    }

    /// <summary>
    /// Defaults here differ from the parameterless constructor: HeaderZeroIndex is true unless
    /// passed.
    /// </summary>
    public ReorderableAttribute(String headerString = "", bool isZeroIndex = true, bool isSingleLine = false) {
        ElementHeader = headerString;
        HeaderZeroIndex = isZeroIndex;
        ElementSingleLine = isSingleLine;
    }
}
