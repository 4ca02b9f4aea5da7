/*
 * Builds a growing chain of rooms from one room set. Start shuffles that set's prefabs, places the
 * beginning room, and then places two rooms, each at the previous room's exit door. Update watches
 * currentRoom; once the player has entered it, spawningSequence adds a room at nextRoom's exit and
 * shifts the chain forward, so one room always stands beyond the watched one. Each chain room
 * receives the set's FurnitureDictionary before its own Start runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using Random = UnityEngine.Random;


public class procController : MonoBehaviour
{
    public roomTypeLibrary environmentSetting;
    private GameObject startingRoom;
    [Header("Must have Rotation zeroed out")]
    public Transform startingPoint;
        
    
   
    private GameObject mostRecentRoom;
    private GameObject room1;
    private procRoom currentRoom;
    private GameObject subSequentRoom;
    private GameObject room2;
    private procRoom nextRoom;
    private GameObject nextSpawningRoom;
    private GameObject room3;

    private List<GameObject> shuffledList;
    /// <summary>
    /// Starts at 2 because shuffledList[0] and [1] fill the first two chain rooms. With four
    /// prefabs, later rooms take indexes 2, 3, 0, 1, 2 and so on.
    /// </summary>
    private int roomsSpawned = 2;

    /// <summary>
    /// Selects the RoomTypes entry used for furniture; nothing here changes it from 0.
    /// </summary>
    private int roomSet = 0;

    void Start()
    {
        // RoomTypes needs an entry 0, and its pasteRoomsHere list needs at least three prefabs for
        // the indexes read below.
        roomTypeDeclaration roomType = environmentSetting.RoomTypes[0];
        var listOfRooms = roomType.pasteRoomsHere;

        shuffledList = shuffleTheList(listOfRooms);

            
        startingRoom = roomType.beginningRoom;
        mostRecentRoom = shuffledList[0];
        subSequentRoom = shuffledList[1];
        nextSpawningRoom = shuffledList[2];

        spawnStartingRooms();
    }

    private List<GameObject> shuffleTheList(List<GameObject> list)
    {
        var tempList = new List<GameObject>(list);
        
        for (int i = 0; i < list.Count; i++)
        {
            var temp = tempList[i];
            // Fisher-Yates shuffle on a copy, so the asset's list keeps its order. Position i
            // swaps with an index from i up to Count-1, since the int Random.Range excludes the
            // upper bound.
            int randomIndex = Random.Range(i, tempList.Count);
            tempList[i] = tempList[randomIndex];
            tempList[randomIndex] = temp;
        }
        
        return tempList;
    }
    
    // Update is called once per frame
    void Update()
    {
        
        // currentRoom is assigned in Start by spawnStartingRooms, before the first Update.
        if (currentRoom.hasPlayerEntered )
        {
            spawningSequence();
        }
    }

    void spawningSequence()
    { 
        // roomsSpawned counts the chain rooms, so it indexes the next shuffled room, wrapping round.
        nextSpawningRoom = shuffledList[roomsSpawned % shuffledList.Count];
        // Placed at nextRoom's exitVector, which that room's Start copies from its exit door.
        room3 = Instantiate(nextSpawningRoom, nextRoom.exitVector, nextRoom.exitDoor.rotation);
        procRoom newScript = room3.GetComponent<procRoom>();
        // Assigned right after Instantiate, before the new room's Start reads it to furnish
        // itself.
        newScript.dontPlaceStuffHere = environmentSetting.RoomTypes[roomSet].furniture;
        roomsSpawned += 1;
        // The room spawned last time becomes the one to watch, and the new room becomes the exit
        // for the next spawn.
        room1 = room2;
        currentRoom = room1.GetComponent<procRoom>();
        room2 = room3;
        nextRoom = room2.GetComponent<procRoom>();
    }
    
    void spawnStartingRooms()
    { 
        // Spawned with identity rotation, so startingPoint's rotation is not applied, and the room
        // gets no furniture dictionary.
        var startingArea = Instantiate(startingRoom, startingPoint.position, Quaternion.identity);
        var startingScript = startingArea.GetComponent<procRoom>();
        
        
        // Each room is placed at the previous room's exit, facing the exit door's rotation. The door
        // is read, as exitVector is only set by that room's Start, which has not run yet.
        room1 = Instantiate(mostRecentRoom, startingScript.exitDoor.position, startingScript.exitDoor.rotation);
        currentRoom = room1.GetComponent<procRoom>();
        currentRoom.dontPlaceStuffHere = environmentSetting.RoomTypes[roomSet].furniture;

        room2 = Instantiate(subSequentRoom, currentRoom.exitDoor.position, currentRoom.exitDoor.rotation);
        nextRoom = room2.GetComponent<procRoom>();
        nextRoom.dontPlaceStuffHere = environmentSetting.RoomTypes[roomSet].furniture;

        
    }
    
}
