using System;
using OtherLoader;
using UnityEngine.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

/// <summary>
/// A chain room: exposes its exit for the next room, furnishes itself, and flags player entry.
/// </summary>
public class procRoom : MonoBehaviour
{
    public enum doorDirectionsOfDoors
    {
        Zpos,
        Zneg,
        Xpos,
        Xneg
    }

    public doorDirectionsOfDoors enterenceDirection;
    public doorDirectionsOfDoors exitDirection;

    [Header("set these at the very edgyness of the door")]
    public Transform exitDoor;
    public Vector3 exitVector;
    public bool hasPlayerEntered = false;

    public List<FurnitureSpawnPoint> FurniturePlaces;
    public BoxCollider playerInRoomCollider;

    public FurnitureDictionary dontPlaceStuffHere;



    // Start is called before the first frame update
    void Start()
    {
        // Read from the door each Start, overwriting any inspector value.
        exitVector = exitDoor.position;

        // A room with no dictionary stays bare.
        if (dontPlaceStuffHere != null)
        {
            foreach (var spawnPoint in FurniturePlaces)
            {
                // The enum value is used as a list index, so furnitureTypes must be ordered Couch,
                // Table, Chair, Cabinet.
                int type = (int)spawnPoint.TypeOfFurniture;
                var spawningObjects = dontPlaceStuffHere.furnitureTypes[type].SpawningObjects;
                int index = UnityEngine.Random.Range(0, spawningObjects.Count);
                spawnPoint.pickedItem = spawningObjects[index];
                // Puts the item's local pose under the spawn point, so it stands at the spawn point.
                Instantiate(spawnPoint.pickedItem, spawnPoint.transform, false);

            }
                        
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Any collision from layer 9 counts as the player entering.
        if (collision.gameObject.layer == 9)
        {
            hasPlayerEntered = true;
        }
    }
}
