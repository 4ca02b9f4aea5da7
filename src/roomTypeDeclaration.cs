/*
 * Describes one room set: its beginning room, the FurnitureDictionary its rooms use, and the
 * prefabs procController shuffles, which need at least three entries.
 */
using System.Collections.Generic;
using OtherLoader;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum roomType
{
    modernHome,
    corporate
}

[CreateAssetMenu(fileName = "NewRoomType", menuName = "ProcRooms/roomType", order = 0)]
public class roomTypeDeclaration : ScriptableObject
{
    public GameObject beginningRoom;
    public FurnitureDictionary furniture;
    public roomType roomType;
    [SearchableEnum]
    public List<GameObject> pasteRoomsHere;

}
