using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One square of the game map. W/E name its west/east edge and S/N its south/north edge, so
/// WSPoint is its south-west corner.
/// </summary>
public class Area
{
    private readonly List<GameObject> mapAreasPrefabs = new List<GameObject>();

    public AreaState State;
    public MapPoint MapPoint;

    public Vector2 MiddlePoint;
    public Vector2 WSPoint;
    public Vector2 WNPoint;
    public Vector2 ESPoint;
    public Vector2 ENPoint;

    public GameObject GasPrefab;
    public GameObject BarrackPrefab;
    public Enemy Enemy;

    /// <summary>
    /// Records a fence piece or post placed for this area.
    /// </summary>
    public void AddMapAreasPrefab(GameObject prefab)
    {
        mapAreasPrefabs.Add(prefab);
    }

    public void ClearMapAreasPrefabs()
    {
        foreach (var prefab in mapAreasPrefabs)
        {
            Object.Destroy(prefab);
        }
        mapAreasPrefabs.Clear();
    }

    public bool IsContainingAnyPrefabs()
    {
        return mapAreasPrefabs.Count > 0;
    }
}
