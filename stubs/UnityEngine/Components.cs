// Stand-in for the Unity engine (not the engine itself): camera, canvas, animator, audio, particles, collider and attributes, keeping state only (no drawing, no sound).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // The Camera on the active object tagged "MainCamera", or null.
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// An empty body, so no state changes and nothing plays. Unity switches the animator to the
        /// named state.
        /// </summary>
        public void Play(string stateName)
        {
        }
    }

    public sealed class AudioClip : Object
    {
    }

    // isPlaying from Play() until Stop(); PlayOneShot only counts the call.
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Pitch = 1f;
        bool m_Playing;
        int m_OneShotCount;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public int oneShotCount
        {
            get { return m_OneShotCount; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            m_OneShotCount++;
        }
    }

    public sealed class ParticleSystem : Component
    {
        bool m_EmissionEnabled = true;
        Burst[] m_Bursts = new Burst[0];

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        // A handle: writes on a copy reach the owning system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.m_EmissionEnabled; }
                set { system.m_EmissionEnabled = value; }
            }

            public void SetBurst(int index, Burst burst)
            {
                if (index >= system.m_Bursts.Length)
                {
                    Array.Resize(ref system.m_Bursts, index + 1);
                }
                system.m_Bursts[index] = burst;
            }
        }

        public struct Burst
        {
            public Burst(float time, short minCount, short maxCount, int cycleCount, float repeatInterval)
            {
                this.time = time;
                this.minCount = minCount;
                this.maxCount = maxCount;
                this.cycleCount = cycleCount;
                this.repeatInterval = repeatInterval;
            }

            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
        }
    }

    public class Collider : Component
    {
    }

    public sealed class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = new Vector3(1f, 1f, 1f);

        public Vector3 center
        {
            get { return m_Center; }
        }

        public Vector3 size
        {
            get { return m_Size; }
        }
    }

    // The alpha a Graphic's CrossFadeAlpha tweens: computed from Time.time when read.
    public sealed class CanvasRenderer : Component
    {
        float m_From = 1f;
        float m_To = 1f;
        float m_Start;
        float m_Duration;

        public void SetAlpha(float alpha)
        {
            m_From = m_To = alpha;
            m_Duration = 0f;
        }

        public float GetAlpha()
        {
            if (m_Duration <= 0f)
            {
                return m_To;
            }
            float t = Mathf.Clamp01((Time.time - m_Start) / m_Duration);
            return m_From + (m_To - m_From) * t;
        }

        internal void FadeTo(float alpha, float duration)
        {
            m_From = GetAlpha();
            m_To = alpha;
            m_Start = Time.time;
            m_Duration = duration;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        /// <summary>
        /// The tooltip text is ignored and not stored. Unity keeps it in the attribute's tooltip
        /// field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    // Snapshots of one mixer (same `mixer` string) share one "active snapshot" entry.
    public class AudioMixerSnapshot : Object
    {
        // Active snapshot per mixer name, for tests to read (and clear).
        public static readonly Dictionary<string, AudioMixerSnapshot> active = new Dictionary<string, AudioMixerSnapshot>();

        public string mixer = "";

        public void TransitionTo(float timeToReach)
        {
            // The timeToReach argument is ignored, and the snapshot becomes active at once. Unity
            // blends to the snapshot over that many seconds.
            active[mixer ?? ""] = this;
        }
    }
}
