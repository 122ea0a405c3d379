// Stand-in for Unity's built-in components and assets (cameras, renderers, 2D physics,
// animation, particles, audio), holding the state the project's code sets and reads. There is no
// renderer, physics or sound: an AudioSource "plays" its clip for the clip's length.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Returns any Camera in the scene, unlike Unity, which gives the first enabled camera
            // tagged MainCamera.
            get { return (Camera)Object.FindObjectOfType(typeof(Camera)); }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Rigidbody2D : Component
    {
    }

    public class HingeJoint2D : Behaviour
    {
    }

    public class Collision2D
    {
        public Collider2D collider;

        public GameObject gameObject
        {
            get { return collider == null ? null : collider.gameObject; }
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        AnimationEvent[] clipEvents = new AnimationEvent[0];
        public float length = 1f;

        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])clipEvents.Clone(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            AnimationEvent[] list = new AnimationEvent[clipEvents.Length + 1];
            clipEvents.CopyTo(list, 0);
            list[clipEvents.Length] = evt;
            clipEvents = list;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public int playCount;
        AnimationClip current;

        /// <summary>
        /// The hash is ignored and the controller's first clip becomes current, unlike Unity, which
        /// plays the state whose name hashes to it; playCount has no Unity counterpart.
        /// </summary>
        public void Play(int stateNameHash)
        {
            playCount++;
            current = runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Length > 0 ? runtimeAnimatorController.animationClips[0] : null;
        }

        public void Play(string stateName)
        {
            Play(0);
            if (runtimeAnimatorController != null)
            {
                foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                {
                    // Matches clip names, where Unity matches state names; when no clip matches,
                    // the first clip set by Play(0) stays current.
                    if (clip.name == stateName)
                    {
                        current = clip;
                    }
                }
            }
        }

        /// <summary>
        /// The clip last played, or the controller's first clip.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimatorClipInfo info = new AnimatorClipInfo();
            info.clip = current ?? (runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Length > 0 ? runtimeAnimatorController.animationClips[0] : null);
            return info.clip == null ? new AnimatorClipInfo[0] : new AnimatorClipInfo[] { info };
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, whereas in Unity a non-looping system stops playing
        /// once its particles are gone.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        bool paused;
        float startTime;
        float pausedAt;

        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null)
                {
                    return false;
                }
                return loop || Time.time < startTime + clip.length;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = true;
            paused = false;
            startTime = Time.time + delay;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                paused = true;
                pausedAt = Time.time;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startTime += Time.time - pausedAt;
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }
    }
}
