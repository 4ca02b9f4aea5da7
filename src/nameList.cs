/*
 * Asset holding the names hackerKnife draws for nameplates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class nameList : ScriptableObject
{
    public List<string> names;
}
