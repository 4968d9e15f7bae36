/*
 * Inspector-editable skin entry: display flags, purchase id, skin prefab and preview prefab.
 */
using UnityEngine;

[System.Serializable]
public class SkinViewData
{
    public string name;
    public int id;
    public bool premium;
    public bool hidden;
    public string parchaseId;
    public GameObject prefab;
    public GameObject preview;
}
