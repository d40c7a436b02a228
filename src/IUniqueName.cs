/*
 * Gives a window an identifying name and the Canvas that shows it.
 */
using UnityEngine;

public interface IUniqueName
{
    string UniqueName { get; }
    Canvas WindowCanvas { get; }
}
