/*
 * Read-only properties giving a UI tag's state flags and its Vector3 position.
 */
using UnityEngine;

public interface IUITag
{
    bool locationLess { get; }
    bool isValid { get; }
    bool isDynamic { get; }
    bool isRelative { get; }
    Vector3 position { get; }
}
