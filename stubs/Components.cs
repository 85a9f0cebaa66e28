// Stand-in for the Unity engine (UnityEngine), which can't be had here: the built-in components
// the project uses. Nothing is drawn: renderers keep their settings, sprites only their size
// (for bounds and 2D colliders), audio is written to the log, and an Animator follows the bool
// parameters through the states of a controller given as plain data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        private float? aspectValue;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Engine.ActiveComponents().OfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        public float aspect
        {
            get { return aspectValue ?? (float)Screen.width / Screen.height; }
            set { aspectValue = value; }
        }

        public void ResetAspect()
        {
            aspectValue = null;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped in this stub, unlike Unity, which creates a texture of that
        /// size.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    /// <summary>A placeholder sprite: only its size in world units.</summary>
    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        /// <summary>
        /// The bounds are always centred on the origin and the pivot is ignored in this stub,
        /// unlike Unity, where a sprite's bounds are placed around its pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite
            {
                name = texture.name,
                bounds = new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0))
            };
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public virtual Bounds bounds
        {
            // A plain Renderer has a zero-sized box at its position in this stub, unlike Unity,
            // where renderer bounds enclose the drawn geometry.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = sprite == null ? Vector3.zero : Vector3.Scale(sprite.bounds.size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// These three calls do nothing in this stub, unlike Unity, which stores the line's vertex
        /// count, points and widths for drawing.
        /// </summary>
        public void SetVertexCount(int count)
        {
        }

        public void SetPosition(int index, Vector3 position)
        {
        }

        public void SetWidth(float start, float end)
        {
        }
    }

    public class ParticleSystem : Component
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public override Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(new Vector3(radius * 2, radius * 2, 0), transform.lossyScale)); }
        }
    }

    /// <summary>The outline is the box of the object's sprite.</summary>
    public class PolygonCollider2D : Collider2D
    {
        public override Bounds bounds
        {
            get
            {
                var r = GetComponent<SpriteRenderer>();
                return r != null ? r.bounds : new Bounds(transform.position, transform.lossyScale);
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class SliderJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    /// <summary>Sound is written to the log while the source is not muted.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool mute;
        public AudioClip clip;

        public void Play()
        {
            if (!mute)
                Debug.Log("[sound] play " + (clip != null ? clip.name : name));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (!mute)
                Debug.Log("[sound] " + oneShot.name);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    /// <summary>An animator controller as plain data: the states of the base layer, the first
    /// being the default one. A state is entered when its bool parameter has its value; the
    /// change takes transitionDuration seconds.</summary>
    public class RuntimeAnimatorController : Object
    {
        public List<State> states = new List<State>();
        public float transitionDuration;

        public class State
        {
            public string name;
            public string parameter;
            public bool value;
        }

        public RuntimeAnimatorController AddState(string stateName, string parameter = null, bool value = false)
        {
            states.Add(new State { name = stateName, parameter = parameter, value = value });
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName)
        {
            this.stateName = stateName;
        }

        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }

        public int fullPathHash
        {
            get { return Animator.StringToHash("Base Layer." + stateName); }
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] private RuntimeAnimatorController.State current;
        [NonSerialized] private RuntimeAnimatorController.State next;
        [NonSerialized] private float transitionLeft;

        /// <summary>A stable hash of a state name or path.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name)
                    h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool IsInTransition(int layerIndex)
        {
            return next != null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(Current == null ? null : Current.name);
        }

        /// <summary>
        /// Only the current state is switched in this stub, and normalizedTime and layer are
        /// ignored, unlike Unity, which starts the state at that normalized time on the given
        /// layer.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            var s = runtimeAnimatorController == null ? null : runtimeAnimatorController.states
                .FirstOrDefault(x => StringToHash(x.name) == stateNameHash || StringToHash("Base Layer." + x.name) == stateNameHash);
            if (s != null)
            {
                current = s;
                next = null;
            }
        }

        private RuntimeAnimatorController.State Current
        {
            get
            {
                if (current == null && runtimeAnimatorController != null)
                    current = runtimeAnimatorController.states.FirstOrDefault();
                return current;
            }
        }

        internal void Evaluate(float deltaTime)
        {
            if (Current == null)
                return;
            if (next == null)
            {
                next = runtimeAnimatorController.states.FirstOrDefault(s => s != current && s.parameter != null
                    && bools.TryGetValue(s.parameter, out bool v) && v == s.value);
                transitionLeft = runtimeAnimatorController.transitionDuration;
            }
            else
            {
                transitionLeft -= deltaTime;
            }
            if (next != null && transitionLeft <= 0)
            {
                current = next;
                next = null;
            }
        }
    }
}
