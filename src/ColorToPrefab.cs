/*
 * Serializable colour-to-prefab pair, editable in the inspector, that level builders match pixels
 * against.
 */
using UnityEngine;

[System.Serializable]
public class ColorToPrefab
{
    public Color color;
    public GameObject prefab;
}
