// Stand-in for the game's FistVR assembly, not the game: plain objects that hold state, with only
// what src/ and the game's part (example/, tests/) use.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SearchableEnumAttribute : Attribute
{
}

namespace FistVR
{
    /// <summary>
    /// Anything a hand can take; the game runs FVRUpdate on it every frame, and UpdateInteraction
    /// while m_hand holds it.
    /// </summary>
    public class FVRInteractiveObject : MonoBehaviour
    {
        public FVRViveHand m_hand;

        public virtual void Start()
        {
        }

        public virtual void FVRUpdate()
        {
        }

        public virtual void UpdateInteraction(FVRViveHand hand)
        {
        }

        public virtual void EndInteraction(FVRViveHand hand)
        {
            m_hand = null;
        }
    }

    public class FVRPhysicalObject : FVRInteractiveObject
    {
        public MeleeParams MP = new MeleeParams();
    }

    public class MeleeParams
    {
        /// <summary>
        /// The sosig link the blade is stuck in, or null.
        /// </summary>
        public SosigLink m_stabbedLink;
    }

    public class PinnedGrenade : FVRPhysicalObject
    {
    }

    public class FVRViveHand
    {
        public HandInput Input = new HandInput();
    }

    public class HandInput
    {
        public float TriggerFloat;
        /// <summary>
        /// True only in the frame the touchpad goes down.
        /// </summary>
        public bool TouchpadDown;
        public bool TouchpadPressed;
        public Vector2 TouchpadAxes;
    }

    public class Sosig : MonoBehaviour
    {
        public enum SosigBodyState
        {
            InControl,
            Dead
        }

        public enum SosigOrder
        {
            Assault,
            SecondaryFollowTarget
        }

        public SosigBodyState BodyState;
        public AIEntity E;
        public List<SosigLink> Links = new List<SosigLink>();
        public float Mustard;
        public float m_maxMustard = 100f;
        public int Decals;
        public float DamMult_Projectile = 1f;
        public float DamMult_Melee = 1f;
        public float DamMult_Explosive = 1f;
        public bool m_isStunned;
        public Vector3 m_assaultPoint;
        public SosigOrder CurrentOrder;
        public SosigPriority Priority = new SosigPriority();
        public float m_entityRecognition;
        private float clearIn = -1f;

        public void HealSosig(float mustard)
        {
            Mustard = Math.Min(Mustard + mustard, m_maxMustard);
        }

        public void CleanUpDecals()
        {
            Decals = 0;
        }

        public void CommandAssaultPoint(Vector3 point)
        {
            m_assaultPoint = point;
        }

        public void SetCurrentOrder(SosigOrder order)
        {
            CurrentOrder = order;
        }

        /// <summary>
        /// Clears the sosig away once the seconds have passed; later calls keep the running count.
        /// </summary>
        public void TickDownToClear(float seconds)
        {
            if (clearIn < 0f)
            {
                clearIn = seconds;
            }
        }

        void Update()
        {
            if (clearIn >= 0f && (clearIn -= Time.deltaTime) < 0f)
            {
                Destroy(gameObject);
            }
        }
    }

    public class SosigPriority
    {
        public bool FreshTarget;

        public bool HasFreshTarget()
        {
            return FreshTarget;
        }
    }

    public class SosigLink : MonoBehaviour
    {
        public Sosig S;
        public float Integrity = 1f;

        public void HealIntegrity(float amount)
        {
            Integrity = Math.Min(Integrity + amount, 1f);
        }
    }

    public class AIEntity : MonoBehaviour
    {
        public int IFFCode;
        public float MaximumSightFOV;
    }

    public class TNH_Manager
    {
        public TNH_HoldPoint m_curHoldPoint = new TNH_HoldPoint();
        public List<TNH_SupplyPoint> SupplyPoints = new List<TNH_SupplyPoint>();
        public List<TNH_PatrolSquad> m_patrolSquads = new List<TNH_PatrolSquad>();
    }

    public class TNH_HoldPoint
    {
        public List<Sosig> m_activeSosigs = new List<Sosig>();
    }

    public class TNH_SupplyPoint
    {
        public List<Sosig> m_activeSosigs = new List<Sosig>();
    }

    public class TNH_PatrolSquad
    {
        public List<Sosig> Squad = new List<Sosig>();
    }

    public static class GM
    {
        public static TNH_Manager TNH_Manager;
        public static FVRPlayerBody CurrentPlayerBody;
    }

    public class FVRPlayerBody
    {
        public Transform Head;
    }

    /// <summary>
    /// Sound manager; Played shows the game's part what would sound, as a speaker would.
    /// </summary>
    public static class SM
    {
        public static readonly List<AudioEvent> Played = new List<AudioEvent>();

        public static FVRPooledAudioSource PlayCoreSound(FVRPooledAudioType type, AudioEvent clipSet, Vector3 position)
        {
            Played.Add(clipSet);
            return new FVRPooledAudioSource();
        }
    }

    public class AudioEvent
    {
    }

    public enum FVRPooledAudioType
    {
        Generic
    }

    public class FVRPooledAudioSource
    {
        public AudioSource Source = new AudioSource();
    }
}
