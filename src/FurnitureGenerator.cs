/*
 * Holds the data that procRoom uses to furnish rooms. A FurnitureDictionary lists candidate
 * prefabs for each furniture type. Each FurnitureSpawnPoint names a type and stores the prefab
 * that procRoom picked for it.
 */
using System.Collections.Generic;
using System;
using OtherLoader;
using UnityEngine;


[CreateAssetMenu(fileName = "NewFurnitureDefinition", menuName = "ProcRooms/FurnitureDefinition", order = 0)]
public class FurnitureDictionary : ScriptableObject
{
    /// <summary>
    /// procRoom indexes this list by the FurnitureTypes integer value, so entries must follow the
    /// order Couch, Table, Chair, Cabinet.
    /// </summary>
    public List<SpawnableFurnitureItems>  furnitureTypes;
    
}



[Serializable]
public struct SpawnableFurnitureItems
{
    public FurnitureSpawnPoint.FurnitureTypes TypeOfFurniture;
    public List<GameObject> SpawningObjects;
}

public class FurnitureSpawnPoint : MonoBehaviour
{
    public enum FurnitureTypes
    {
        Couch,
        Table,
        Chair,
        Cabinet
    };

    public FurnitureTypes TypeOfFurniture;
    public GameObject pickedItem;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
