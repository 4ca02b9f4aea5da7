/*
 * Lists room sets; procController builds rooms from entry 0 and picks furniture from entry
 * roomSet.
 */
using FistVR;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

    
    [CreateAssetMenu(fileName = "NewRoomTypeLibrary", menuName = "ProcRooms/TypeLibrary", order = 0)]
    public class roomTypeLibrary : ScriptableObject
    {
        public List<roomTypeDeclaration> RoomTypes;
    }
