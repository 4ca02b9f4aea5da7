/*
 * Exercises the mod's components in three scenes that run one after another in the same process:
 * procedural rooms, the hacker knife against a sosig, and the threat grenade. Each scene is built
 * through Scene and then driven by stepping the engine loop frame by frame. Between frames the
 * code delivers collisions or sets hand input, then prints fields the components changed. Nothing
 * is unloaded between scenes, so objects from the first scene stay live during the others. Knife
 * needs Scene.Player to run first, because Player creates the GM.TNH_Manager that the sosig is
 * added to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FistVR;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the mod as the game would: builds the scene through Scene, runs frames, and prints what
/// the mod's classes made of it.
/// </summary>
public static class Program
{
    /// <summary>
    /// Holds the rooms already printed; Add returns false for a room seen before, so each Run
    /// report lists only rooms new since the previous report.
    /// </summary>
    static readonly HashSet<procRoom> shown = new HashSet<procRoom>();

    public static void Main()
    {
        Rooms();
        Knife();
        Grenade();
    }

    static void Rooms()
    {
        Console.WriteLine("== Rooms");
        Scene.Controller(Scene.Library());
        Run(1, "start");
        var player = new GameObject("Player") { layer = 9 };
        var crate = new GameObject("Crate") { layer = 0 };
        for (int entry = 1; entry <= 2; entry++)
        {
            // Live rooms come back in creation order here, and prefab rooms are left out as
            // assets, so entries 1 and 2 are the second and third rooms built.
            Object.FindObjectsOfType<procRoom>()[entry].gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = player });
            Run(2, "the player (layer 9) enters chain room " + entry);
        }
        // Sends the same message with an object on layer 0 instead of the player's layer 9, so the
        // output can be compared with the player entries above.
        Object.FindObjectsOfType<procRoom>()[3].gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = crate });
        Run(2, "a crate (layer 0) hits chain room 3");
    }

    /// <summary>
    /// Runs frames, then prints each room built since the last report.
    /// </summary>
    static void Run(int frames, string what)
    {
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Step();
        }
        var built = Object.FindObjectsOfType<procRoom>().Where(shown.Add).ToList();
        Console.WriteLine(what + ": " + built.Count + " room(s) built");
        foreach (var room in built)
        {
            Console.WriteLine("  " + room.gameObject.name + " at " + room.transform.position + " facing " + room.transform.rotation * Vector3.forward);
            // Only spawn points that received a child are listed, and only their first child is
            // printed.
            foreach (var point in room.FurniturePlaces.Where(p => p.transform.childCount > 0))
            {
                var item = point.transform.GetChild(0);
                Console.WriteLine("    " + point.TypeOfFurniture + ": " + item.gameObject.name + " at " + item.position);
            }
        }
    }

    static void Knife()
    {
        Console.WriteLine("== Knife");
        var sounds = new Dictionary<AudioEvent, string>();
        var head = Scene.Player();
        var knife = Scene.Knife(sounds);
        var sosig = Scene.Sosig(new Vector3(2f, 0f, 2f));
        GM.TNH_Manager.m_curHoldPoint.m_activeSosigs.Add(sosig);
        var display = knife.shuffledNumbers.GetComponent<Text>();
        // One frame, so that Start runs on the knife and the sosig before a hand takes the knife.
        EngineLoop.Step();

        var hand = new FVRViveHand();
        knife.m_hand = hand;
        hand.Input.TriggerFloat = 0.5f;
        Frames(0.1f);
        Console.WriteLine("trigger at half pull: " + knife.trigger.localPosition);
        hand.Input.TriggerFloat = 1f;
        Frames(0.5f);
        Console.WriteLine("full pull: trigger " + knife.trigger.localPosition + ", chip " + knife.chip.localPosition);

        knife.MP.m_stabbedLink = sosig.Links[1];
        hand.Input.TouchpadAxes = Vector2.down;
        // TouchpadDown is held for exactly one Step, matching a press that begins on that frame;
        // TouchpadPressed stays true afterwards.
        hand.Input.TouchpadDown = hand.Input.TouchpadPressed = true;
        EngineLoop.Step();
        hand.Input.TouchpadDown = false;
        Frames(1f);
        Console.WriteLine("stabbed, hacking for 1 s: border " + knife.border.activeSelf + ", numbers " + display.text);
        Frames(2f);
        Console.WriteLine("after hackTime: numbers " + display.text + ", IFF " + sosig.E.IFFCode + ", nameplate "
            + ((Text)sosig.gameObject.GetComponentsInChildren(typeof(Text))[0]).text);
        Console.WriteLine("mustard " + sosig.Mustard + "/" + sosig.m_maxMustard + ", decals " + sosig.Decals + ", links "
            + string.Join(" ", sosig.Links.Select(l => l.Integrity)) + ", damage x" + sosig.DamMult_Projectile + " projectile x"
            + sosig.DamMult_Melee + " melee x" + sosig.DamMult_Explosive + " explosive, FOV " + sosig.E.MaximumSightFOV);
        Console.WriteLine("hacked sosigs " + knife.hackedSosigs.Count + ", TNH hold list " + GM.TNH_Manager.m_curHoldPoint.m_activeSosigs.Count);

        // Clearing the stabbed link is how the knife is told the blade was pulled out.
        knife.MP.m_stabbedLink = null;
        Frames(0.1f);
        Console.WriteLine("pulled out: border " + knife.border.activeSelf + ", numbers " + knife.shuffledNumbers.activeSelf);
        head.position = new Vector3(10f, 0f, 0f);
        EngineLoop.Step();
        Console.WriteLine("player walks to " + head.position + ": ally sent to " + sosig.m_assaultPoint);
        Console.WriteLine("sounds: " + string.Join(", ", SM.Played.Select(s => sounds[s])));
    }

    static void Grenade()
    {
        Console.WriteLine("== ThreatGrenade");
        var grenade = new GameObject("Threat grenade").AddComponent<ThreatGrenade.ThreatGrenade>();
        Frames(0.1f);
        Console.WriteLine("ran 0.1 s of frames as a " + typeof(ThreatGrenade.ThreatGrenade).BaseType.Name + ", still in the scene: " + (grenade != null));
    }

    static void Frames(float seconds)
    {
        // Steps fixed 1/60 s frames until the summed time reaches seconds, so 0.5 gives about 30
        // frames; float rounding of the sum can add one more.
        for (float time = 0f; time < seconds; time += 1f / 60f)
        {
            EngineLoop.Step();
        }
    }
}
