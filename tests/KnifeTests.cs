/*
 * Drives the example's hacking knife through a simulated hand and checks what follows, frame by
 * frame. Each test resets the engine loop and builds a fresh head, knife and sosig at (2, 0, 2).
 * It then changes the hand's trigger and touchpad input and steps frames. Results are read from
 * the knife's transforms and display, the sosig's state and the sound log, which is mapped back to
 * names through the sounds dictionary. A second class checks that a ThreatGrenade built from a
 * prefab is found and run as a PinnedGrenade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FistVR;
using GaldaTo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The example's knife, held by a hand whose input changes while frames run.
/// </summary>
public class KnifeTests
{
    /// <summary>
    /// Played looks up every logged event in this dictionary, so a test whose knife plays an event
    /// missing from it throws KeyNotFoundException instead of failing its assertion.
    /// </summary>
    readonly Dictionary<AudioEvent, string> sounds = new Dictionary<AudioEvent, string>();
    readonly FVRViveHand hand = new FVRViveHand();
    readonly Transform head;
    readonly hackerKnife knife;
    readonly Sosig sosig;

    public KnifeTests()
    {
        // Reset and clearing the sound log come first so that objects and sounds from an earlier
        // test cannot reach this one. The hand is assigned only after one Step, so the first frame
        // runs with the knife not held.
        EngineLoop.Reset();
        SM.Played.Clear();
        head = Scene.Player();
        knife = Scene.Knife(sounds);
        sosig = Scene.Sosig(new Vector3(2f, 0f, 2f));
        EngineLoop.Step();
        knife.m_hand = hand;
    }

    List<string> Played
    {
        get { return SM.Played.Select(sound => sounds[sound]).ToList(); }
    }

    /// <summary>
    /// Counts frames as if each lasted 1/60 s, so Run(0.5f) takes about 30 steps and Run(3f) about
    /// 180. Float rounding in the sum can add one more step.
    /// </summary>
    static void Run(float seconds)
    {
        for (float time = 0f; time < seconds; time += 1f / 60f)
        {
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// Pulls the trigger fully, stabs the sosig and presses the touchpad at axes.
    /// </summary>
    void StartHack(Vector2 axes)
    {
        // The full pull keeps the chip out, since the trigger test sees it out from 0.75. The
        // stabbed link is set after that half second, so the press lands on a knife that is
        // already armed.
        hand.Input.TriggerFloat = 1f;
        Run(0.5f);
        knife.MP.m_stabbedLink = sosig.Links[1];
        hand.Input.TouchpadAxes = axes;
        hand.Input.TouchpadDown = hand.Input.TouchpadPressed = true;
        // TouchpadDown is true for exactly one frame, which acts as a single press.
        // TouchpadPressed stays true afterwards as if the pad were still held.
        EngineLoop.Step();
        hand.Input.TouchpadDown = false;
    }

    void Hack()
    {
        StartHack(Vector2.down);
        // Three seconds is past the point where the hack completes. The test below still sees the
        // sosig hostile at 2.4 s and allied by 2.9 s.
        Run(3f);
        Assert.Equal(new[] { sosig }, knife.hackedSosigs);
    }

    /// <summary>
    /// Any other string, including "sosig dies", kills the sosig.
    /// </summary>
    void End(string how)
    {
        if (how == "pulled out")
        {
            knife.MP.m_stabbedLink = null;
        }
        else if (how == "dropped")
        {
            knife.EndInteraction(hand);
        }
        else if (how == "chip retracted")
        {
            hand.Input.TriggerFloat = 0f;
        }
        else
        {
            sosig.BodyState = Sosig.SosigBodyState.Dead;
        }
    }

    [Fact]
    public void TheTriggerFollowsThePullAndTheChipSlidesOutAtThreeQuartersAndBackBelow()
    {
        var rest = knife.trigger.localPosition;
        hand.Input.TriggerFloat = 0.5f;
        Run(0.5f);
        // At half pull the trigger sits halfway between rest and triggerEnd. Vector3 equality here
        // allows for a distance of up to 1e-5.
        Assert.True(knife.trigger.localPosition == Vector3.Lerp(rest, knife.triggerEnd.localPosition, 0.5f));
        Assert.True(knife.chip.localPosition == knife.chipStart.localPosition);
        hand.Input.TriggerFloat = 0.75f;
        Run(0.5f);
        Assert.True(knife.chip.localPosition == knife.chipOut.localPosition);
        // Dropping from 0.75 to 0.7 pulls the chip back in, so the pull must stay at or above 0.75
        // to keep it out.
        hand.Input.TriggerFloat = 0.7f;
        Run(0.5f);
        Assert.True(knife.chip.localPosition == knife.chipStart.localPosition);
        Assert.Equal(new[] { "chipGoesOut", "chipGoesIn" }, Played);
        knife.EndInteraction(hand);
        Assert.True(knife.trigger.localPosition == rest);
    }

    [Theory]
    [InlineData("pulled out")]
    [InlineData("dropped")]
    [InlineData("sosig dies")]
    public void TheHackDisplayShufflesSettlesOn255AndGoesOffWhen(string how)
    {
        StartHack(Vector2.down);
        Run(0.2f);
        var display = knife.shuffledNumbers.GetComponent<Text>();
        var shown = display.text;
        // The text read at 0.2 s must differ from the text at 0.3 s, which shows the digits are
        // still changing. At 3.0 s the display must read "255".
        Run(0.1f);
        Assert.NotEqual(shown, display.text);
        Assert.True(knife.border.activeSelf && knife.shuffledNumbers.activeSelf);
        Run(2.7f);
        Assert.Equal("255", display.text);
        End(how);
        EngineLoop.Step();
        Assert.False(knife.border.activeSelf || knife.shuffledNumbers.activeSelf);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void AHackAfterHackTimeMakesAHealedNamedAllyAndTakesItOffItsTnhList(int held)
    {
        // The other sosig is put in all three lists: the current hold point's, the first supply
        // point's and the first patrol squad's. Only the hacked sosig may be removed from them.
        // `held` chooses which list also holds the target.
        var lists = new[] { GM.TNH_Manager.m_curHoldPoint.m_activeSosigs, GM.TNH_Manager.SupplyPoints[0].m_activeSosigs, GM.TNH_Manager.m_patrolSquads[0].Squad };
        var other = Scene.Sosig(Vector3.zero);
        foreach (var list in lists)
        {
            list.Add(other);
        }
        lists[held].Add(sosig);
        StartHack(Vector2.down);
        // At 2.4 s the sosig still has IFF 1 (hostile). Half a second later it is 0, so the hack
        // lands between the two.
        Run(2.4f);
        Assert.Equal(1, sosig.E.IFFCode);
        Run(0.5f);
        Assert.Equal(0, sosig.E.IFFCode);
        // A second press while the knife stays in the ally hacks nothing.
        hand.Input.TouchpadDown = true;
        Run(3f);
        // The ally should carry two Text children with the same name, taken from the knife's
        // nameList.
        var names = sosig.gameObject.GetComponentsInChildren(typeof(Text)).Select(text => ((Text)text).text).ToList();
        Assert.Equal(2, names.Count);
        Assert.Single(names.Distinct());
        Assert.Contains(names[0], knife.nameList.names);
        // Healing means full integrity on every link, no decals and mustard at 100. The conversion
        // also sets the damage multipliers and a 230-degree sight field.
        Assert.All(sosig.Links, link => Assert.Equal(1f, link.Integrity));
        Assert.Equal((0, 100f), (sosig.Decals, sosig.Mustard));
        Assert.Equal((0.75f, 0.65f, 0.7f, 230f), (sosig.DamMult_Projectile, sosig.DamMult_Melee, sosig.DamMult_Explosive, sosig.E.MaximumSightFOV));
        Assert.Equal(new[] { sosig }, knife.hackedSosigs);
        Assert.Equal(new[] { "chipGoesOut", "startHacking", "hackingFinished" }, Played);
        Assert.All(lists, list => Assert.Equal(new[] { other }, list));
    }

    [Theory]
    [InlineData("pulled out")]
    [InlineData("dropped")]
    [InlineData("chip retracted")]
    public void AHackEndedBeforeHackTimeConvertsNothing(string how)
    {
        StartHack(Vector2.down);
        Run(1f);
        End(how);
        EngineLoop.Step();
        // After the hack ends at about 1 s, the display must stay frozen for the next 2 s and the
        // sosig must stay hostile.
        var shown = knife.shuffledNumbers.GetComponent<Text>().text;
        Run(2f);
        Assert.Equal(shown, knife.shuffledNumbers.GetComponent<Text>().text);
        Assert.Equal(1, sosig.E.IFFCode);
        Assert.Empty(knife.hackedSosigs);
        Assert.Equal("hackingInterrupted", Played.Last());
    }

    [Theory]
    [InlineData("friendly")]
    [InlineData("dead")]
    [InlineData("touchpad 50 degrees from down")]
    public void NoHackStartsOnAFriendlyOrDeadSosigOrAwayFromDown(string how)
    {
        sosig.E.IFFCode = how == "friendly" ? 0 : 1;
        sosig.BodyState = how == "dead" ? Sosig.SosigBodyState.Dead : Sosig.SosigBodyState.InControl;
        // (0.77, -0.64) is acos(0.64 / 1.0012) ≈ 50.3 degrees from Vector2.down. The test expects
        // no hack at that angle.
        StartHack(how == "friendly" || how == "dead" ? Vector2.down : new Vector2(0.77f, -0.64f));
        Run(3f);
        Assert.DoesNotContain("startHacking", Played);
        Assert.Empty(knife.hackedSosigs);
    }

    [Fact]
    public void ADeadAllyIsTickedDownToClearAndLeavesTheList()
    {
        Hack();
        sosig.BodyState = Sosig.SosigBodyState.Dead;
        // At 2.8 s after death the ally is still listed. By 3.3 s it must compare equal to null
        // and have left hackedSosigs.
        Run(2.8f);
        Assert.Single(knife.hackedSosigs);
        Run(0.5f);
        Assert.True(sosig == null);
        Assert.Empty(knife.hackedSosigs);
    }

    [Fact]
    public void AFarAllyIsSentNearTheHeadButNotBehindAnEnvironmentWall()
    {
        Hack();
        // The wall spans x 10.5 to 11.5 and z -50 to 50, just beside the head at x 10. Accepted
        // points must lie 1.5 to 3 behind the head on x and 1.5 to 3 to either side on z.
        var wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("Environment") };
        wall.AddComponent<BoxCollider>().size = new Vector3(1f, 10f, 100f);
        wall.transform.position = new Vector3(11f, 0f, 0f);
        head.position = new Vector3(10f, 0f, 0f);
        var far = new Vector3(-10f, 0f, 0f);
        int moved = 0;
        for (int i = 0; i < 20; i++)
        {
            sosig.m_assaultPoint = far;
            EngineLoop.Step();
            // Each try meets the wall at even odds, so now and then all ten in a frame do.
            if (sosig.m_assaultPoint == far)
            {
                continue;
            }
            moved++;
            var offset = sosig.m_assaultPoint - head.position;
            Assert.InRange(offset.x, -3f, -1.5f);
            Assert.InRange(Math.Abs(offset.z), 1.5f, 3f);
            Assert.Equal(0f, offset.y);
        }
        // At odds of 1/2 per try, a frame loses all ten tries about once in 1024 frames. So more
        // than 15 moves out of 20 should almost always hold.
        Assert.True(moved > 15);
        // A point 5 units from the head is left where it is, unlike the point 20 units away.
        var near = new Vector3(10f, 0f, 5f);
        sosig.m_assaultPoint = near;
        EngineLoop.Step();
        Assert.True(sosig.m_assaultPoint == near);
        // A stunned ally keeps even a far point.
        sosig.m_isStunned = true;
        sosig.m_assaultPoint = far;
        EngineLoop.Step();
        Assert.True(sosig.m_assaultPoint == far);
        // Walls on every side: the ally keeps its point and the frame still ends.
        wall.GetComponent<BoxCollider>().size = new Vector3(10f, 10f, 100f);
        sosig.m_isStunned = false;
        // Task.Run with a 5-second Wait turns an endless Step into a failed assertion instead of a
        // hung test run.
        Assert.True(System.Threading.Tasks.Task.Run(() => EngineLoop.Step()).Wait(5000));
        Assert.True(sosig.m_assaultPoint == far);
    }

    [Theory]
    [InlineData(true, 0.65f, Sosig.SosigOrder.Assault)]
    [InlineData(true, 0.6f, Sosig.SosigOrder.SecondaryFollowTarget)]
    [InlineData(false, 0.9f, Sosig.SosigOrder.SecondaryFollowTarget)]
    public void AFollowingAllySwitchesToAssaultOnAFreshTargetRecognisedAt065(bool fresh, float recognition, Sosig.SosigOrder expected)
    {
        Hack();
        sosig.SetCurrentOrder(Sosig.SosigOrder.SecondaryFollowTarget);
        // The order switches to Assault only when the target is fresh and recognition has reached
        // 0.65. Recognition of 0.6 is not enough, and a stale target keeps the follow order even
        // at 0.9.
        sosig.Priority.FreshTarget = fresh;
        sosig.m_entityRecognition = recognition;
        EngineLoop.Step();
        Assert.Equal(expected, sosig.CurrentOrder);
    }
}

/// <summary>
/// The game creates a ThreatGrenade from its prefab and runs its frames.
/// </summary>
public class ThreatGrenadeTests
{
    [Fact]
    public void TheGameRunsAThreatGrenadeLikeAnyPinnedGrenade()
    {
        EngineLoop.Reset();
        var prefab = new GameObject("Threat grenade");
        prefab.AddComponent<ThreatGrenade.ThreatGrenade>();
        EngineLoop.Asset(prefab);
        // The component found as a PinnedGrenade must be the ThreatGrenade itself. The two Steps
        // with a hand assigned run its frames as a held grenade.
        var grenade = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).GetComponent<PinnedGrenade>();
        grenade.m_hand = new FVRViveHand();
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.IsType<ThreatGrenade.ThreatGrenade>(grenade);
    }
}
