using System;
using System.Collections.Generic;
using FistVR;
using GaldaTo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's part: builds the assets, prefabs and objects that the game's scenes would hold, and
/// fills their inspector fields.
/// </summary>
public static class Scene
{
    /// <summary>
    /// A theme as the editor's asset menus would make it: two prefabs for each furniture type,
    /// an opening room and three chain rooms, the second turned at its exit.
    /// </summary>
    public static roomTypeLibrary Library()
    {
        var furniture = ScriptableObject.CreateInstance<FurnitureDictionary>();
        furniture.furnitureTypes = new List<SpawnableFurnitureItems>();
        foreach (FurnitureSpawnPoint.FurnitureTypes type in Enum.GetValues(typeof(FurnitureSpawnPoint.FurnitureTypes)))
        {
            var prefabs = new List<GameObject> { Asset(new GameObject(type + " A")), Asset(new GameObject(type + " B")) };
            furniture.furnitureTypes.Add(new SpawnableFurnitureItems { TypeOfFurniture = type, SpawningObjects = prefabs });
        }
        var theme = ScriptableObject.CreateInstance<roomTypeDeclaration>();
        theme.furniture = furniture;
        theme.beginningRoom = Room("Lobby", new Vector3(0f, 0f, 4f), 0f);
        theme.pasteRoomsHere = new List<GameObject>
        {
            Room("Hall", new Vector3(0f, 0f, 10f), 0f),
            Room("Corner", new Vector3(3f, 0f, 3f), 90f),
            Room("Kitchen", new Vector3(0f, 0f, 6f), 0f)
        };
        var library = ScriptableObject.CreateInstance<roomTypeLibrary>();
        library.RoomTypes = new List<roomTypeDeclaration> { theme };
        return library;
    }

    /// <summary>
    /// A room prefab: its exit door at exit, turned by turn degrees, and three spawn points.
    /// </summary>
    public static GameObject Room(string name, Vector3 exit, float turn)
    {
        var room = new GameObject(name);
        var script = room.AddComponent<procRoom>();
        script.playerInRoomCollider = room.AddComponent<BoxCollider>();
        script.exitDoor = Child(room, "Exit door", exit).transform;
        script.exitDoor.localRotation = Quaternion.Euler(0f, turn, 0f);
        script.FurniturePlaces = new List<FurnitureSpawnPoint>();
        for (int type = 0; type < 3; type++)
        {
            var point = Child(room, "Spawn point", new Vector3(1f, 0f, 1f + type)).AddComponent<FurnitureSpawnPoint>();
            point.TypeOfFurniture = (FurnitureSpawnPoint.FurnitureTypes)type;
            script.FurniturePlaces.Add(point);
        }
        return Asset(room);
    }

    /// <summary>
    /// The room controller, starting away from the origin.
    /// </summary>
    public static procController Controller(roomTypeLibrary library)
    {
        var startingPoint = new GameObject("Starting point");
        startingPoint.transform.position = new Vector3(100f, 0f, 50f);
        var controller = new GameObject("Rooms").AddComponent<procController>();
        controller.environmentSetting = library;
        controller.startingPoint = startingPoint.transform;
        return controller;
    }

    /// <summary>
    /// The knife with the parts its fields name, a nameplate prefab and a list of names; each
    /// sound field gets its own AudioEvent, named in sounds.
    /// </summary>
    public static hackerKnife Knife(Dictionary<AudioEvent, string> sounds)
    {
        var knifeObject = new GameObject("Hacker knife");
        var knife = knifeObject.AddComponent<hackerKnife>();
        knife.trigger = Child(knifeObject, "Trigger", new Vector3(0f, -0.02f, 0.05f)).transform;
        knife.triggerEnd = Child(knifeObject, "Trigger end", new Vector3(0f, -0.02f, 0.03f)).transform;
        knife.chip = Child(knifeObject, "Chip", Vector3.zero).transform;
        knife.chipStart = Child(knifeObject, "Chip start", Vector3.zero).transform;
        knife.chipOut = Child(knifeObject, "Chip out", new Vector3(0f, 0f, 0.04f)).transform;
        knife.chipSpeed = 0.2f;
        knife.shuffledNumbers = Child(knifeObject, "Numbers", Vector3.zero);
        knife.shuffledNumbers.AddComponent<Text>();
        knife.shuffledNumbers.SetActive(false);
        knife.border = Child(knifeObject, "Border", Vector3.zero);
        knife.border.SetActive(false);
        knife.nameplate = new GameObject("Nameplate");
        Child(knife.nameplate, "Front", new Vector3(0f, 2f, 0.1f)).AddComponent<Text>();
        Child(knife.nameplate, "Back", new Vector3(0f, 2f, -0.1f)).AddComponent<Text>();
        Asset(knife.nameplate);
        knife.nameList = ScriptableObject.CreateInstance<nameList>();
        knife.nameList.names = new List<string> { "Dot", "Biscuit", "Patches", "Noodle" };
        knife.hackedSosigs = new List<Sosig>();
        foreach (var field in typeof(hackerKnife).GetFields())
        {
            if (field.FieldType == typeof(AudioEvent))
            {
                var sound = new AudioEvent();
                field.SetValue(knife, sound);
                sounds[sound] = field.Name;
            }
        }
        return knife;
    }

    /// <summary>
    /// A hostile, wounded sosig at position, with three links.
    /// </summary>
    public static Sosig Sosig(Vector3 position)
    {
        var root = new GameObject("Sosig");
        root.transform.position = position;
        var sosig = root.AddComponent<Sosig>();
        sosig.E = root.AddComponent<AIEntity>();
        sosig.E.IFFCode = 1;
        sosig.E.MaximumSightFOV = 110f;
        sosig.Mustard = 40f;
        sosig.Decals = 3;
        sosig.m_assaultPoint = position;
        foreach (var part in new[] { "Head", "Torso", "Legs" })
        {
            var link = Child(root, part, Vector3.zero).AddComponent<SosigLink>();
            link.S = sosig;
            link.Integrity = 0.5f;
            sosig.Links.Add(link);
        }
        return sosig;
    }

    /// <summary>
    /// The player's head at the origin and a TNH game with empty lists.
    /// </summary>
    public static Transform Player()
    {
        GM.CurrentPlayerBody = new FVRPlayerBody { Head = new GameObject("Head").transform };
        GM.TNH_Manager = new TNH_Manager();
        GM.TNH_Manager.SupplyPoints.Add(new TNH_SupplyPoint());
        GM.TNH_Manager.m_patrolSquads.Add(new TNH_PatrolSquad());
        return GM.CurrentPlayerBody.Head;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    static GameObject Asset(GameObject prefab)
    {
        EngineLoop.Asset(prefab);
        return prefab;
    }
}
