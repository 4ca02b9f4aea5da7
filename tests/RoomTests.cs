/*
 * Checks how the room chain is built and grown, and how rooms are furnished. Each test resets the
 * engine loop and builds a room library. A controller made from that library builds rooms when the
 * first frame runs. Entries are simulated by sending OnCollisionEnter with a visitor on a chosen
 * layer. Rooms are then found in the scene, and each room must sit at the previous room's exit
 * door, facing the same way. The furnishing test instantiates room prefabs directly and checks the
 * items placed at their spawn points.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The stand-ins' scene is shared state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The room chain, as procController and procRoom build it in the example's scene.
/// </summary>
public class RoomTests
{
    readonly roomTypeLibrary library;

    public RoomTests()
    {
        EngineLoop.Reset();
        library = Scene.Library();
    }

    static procRoom[] Rooms()
    {
        return Object.FindObjectsOfType<procRoom>();
    }

    static void Enter(procRoom room, int layer)
    {
        // The visitor's layer decides whether the entry counts: the test below shows that layer 0
        // adds no room, while layer 9 does.
        room.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = new GameObject("Visitor") { layer = layer } });
        EngineLoop.Step();
        EngineLoop.Step();
    }

    static void AssertFollows(procRoom previous, procRoom room)
    {
        // Rotations are compared through the forward direction they produce, so two rotations that
        // face the same way pass.
        Assert.True(room.transform.position == previous.exitDoor.position);
        Assert.True(room.transform.rotation * Vector3.forward == previous.exitDoor.rotation * Vector3.forward);
    }

    [Fact]
    public void StartBuildsTheOpeningRoomAndTwoChainRoomsEachAtThePreviousExit()
    {
        var prefabs = library.RoomTypes[0].pasteRoomsHere.ToList();
        Scene.Controller(library);
        EngineLoop.Step();
        var rooms = Rooms();
        Assert.Equal(3, rooms.Length);
        Assert.True(rooms[0].transform.position == new Vector3(100f, 0f, 50f));
        AssertFollows(rooms[0], rooms[1]);
        AssertFollows(rooms[1], rooms[2]);
        // The list is copied first so that the comparison shows Start left the library's prefab
        // list unchanged.
        Assert.Equal(prefabs, library.RoomTypes[0].pasteRoomsHere);
    }

    [Fact]
    public void EachPlayerEntryBuildsOneFurnishedRoomAndTheChainGoesThroughTheShuffledRooms()
    {
        Scene.Controller(library);
        EngineLoop.Step();
        Enter(Rooms()[1], 0);
        Assert.Equal(3, Rooms().Length);
        Enter(Rooms()[1], 9);
        Enter(Rooms()[1], 9);
        Enter(Rooms()[2], 9);
        var rooms = Rooms();
        Assert.Equal(5, rooms.Length);
        for (int i = 1; i < rooms.Length; i++)
        {
            AssertFollows(rooms[i - 1], rooms[i]);
            Assert.All(rooms[i].FurniturePlaces, point => Assert.NotNull(point.pickedItem));
        }
        // Rooms 1 to 3 must all differ and room 4 must repeat room 1, so the chain runs through
        // the shuffled prefabs before any of them repeats.
        Assert.Equal(3, rooms.Skip(1).Take(3).Select(room => room.gameObject.name).Distinct().Count());
        Assert.Equal(rooms[1].gameObject.name, rooms[4].gameObject.name);
    }

    [Fact]
    public void ARoomPlacesAnItemOfEachSpawnPointsTypeAtItUnlessItHasNoDictionary()
    {
        var furniture = library.RoomTypes[0].furniture;
        var prefabs = library.RoomTypes[0].pasteRoomsHere;
        // The furnished room is moved and turned 90 degrees about y, so the position check shows
        // each item following its point into world space.
        var furnished = Object.Instantiate(prefabs[1], new Vector3(5f, 0f, 5f), Quaternion.Euler(0f, 90f, 0f)).GetComponent<procRoom>();
        furnished.dontPlaceStuffHere = furniture;
        var bare = Object.Instantiate(prefabs[0], Vector3.zero, Quaternion.identity).GetComponent<procRoom>();
        EngineLoop.Step();
        foreach (var point in furnished.FurniturePlaces)
        {
            Assert.Contains(point.pickedItem, furniture.furnitureTypes[(int)point.TypeOfFurniture].SpawningObjects);
            var item = point.transform.GetChild(0);
            // Unity names each instance after its prefab with "(Clone)" added.
            Assert.Equal(point.pickedItem.name + "(Clone)", item.gameObject.name);
            Assert.True(item.position == point.transform.position);
        }
        // This room was never given a dontPlaceStuffHere dictionary, so none of its points may
        // have a child.
        Assert.All(bare.FurniturePlaces, point => Assert.Equal(0, point.transform.childCount));
    }
}
