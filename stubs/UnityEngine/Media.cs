// Stand-in for Unity's engine (UnityEngine): sprites, animators, audio and particles. They hold
// their state and render nothing. Not Unity's code.
namespace UnityEngine
{
    // A blank, named placeholder for a piece of art.
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    // Plays no clips: keeps the state last played and the last trigger.
    public class Animator : Behaviour
    {
        public string state = string.Empty;
        public string trigger = string.Empty;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }

        public void SetTrigger(string name)
        {
            trigger = name;
        }

        public void StopPlayback()
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = state };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Plays silently: a clip that is not looped stops when its length has passed.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        double startedAt;
        float startTime;

        public float time
        {
            get { return isPlaying ? startTime + (float)(Engine.time - startedAt) : startTime; }
            set { startTime = value; startedAt = Engine.time; }
        }

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (loop || clip == null) return true;
                return startTime + Engine.time - startedAt < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            startedAt = Engine.time;
        }

        public void Stop()
        {
            playing = false;
            startTime = 0;
        }
    }

    public class ParticleSystem : Component
    {
        public int plays;

        public void Play()
        {
            plays++;
        }
    }
}
