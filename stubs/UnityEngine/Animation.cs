// Stands in for the engine's Animation, its clip states, ParticleSystem and MeshCollider: they
// keep what the game sets on them and play nothing. The animation clips are absent, so a clip's
// state is a blank one (length 0), made when the game first names the clip.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationState
    {
        public float speed = 1f;
        public float length;
        public float time;
        public WrapMode wrapMode = WrapMode.Default;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        string m_playing;

        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state))
                {
                    state = new AnimationState();
                    m_states[name] = state;
                }
                return state;
            }
        }

        public bool Play(string animation)
        {
            m_playing = animation;
            this[animation].time = 0f;
            return true;
        }

        public bool IsPlaying(string name) { return m_playing == name; }

        public void Stop() { m_playing = null; }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class MeshCollider : Collider
    {
    }
}
