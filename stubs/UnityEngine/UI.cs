// Stand-in for Unity's engine (UnityEngine.UI, UnityEngine.Events): UI components that hold their
// state and draw nothing, and the event that a scroll rect calls. Not Unity's code.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    // While it has a velocity, each frame moves its content by it, slows it down by
    // decelerationRate a second (stopping below 1) and tells the value-changed listeners.
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public float decelerationRate = 0.135f;
        public Vector2 velocity;
        public Events.UnityEvent<Vector2> onValueChanged = new Events.UnityEvent<Vector2>();

        void Update()
        {
            if (velocity.x == 0f && velocity.y == 0f) return;
            content.localPosition += new Vector3(velocity.x, velocity.y) * Time.deltaTime;
            float slowing = (float)System.Math.Pow(decelerationRate, Time.deltaTime);
            velocity = new Vector2(Slowed(velocity.x, slowing), Slowed(velocity.y, slowing));
            onValueChanged.Invoke(new Vector2(content.localPosition.x, content.localPosition.y));
        }

        static float Slowed(float speed, float slowing)
        {
            speed *= slowing;
            return System.Math.Abs(speed) < 1f ? 0f : speed;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        readonly System.Collections.Generic.List<System.Action<T0>> calls = new System.Collections.Generic.List<System.Action<T0>>();

        public void AddListener(System.Action<T0> call)
        {
            calls.Add(call);
        }

        public void Invoke(T0 arg)
        {
            foreach (System.Action<T0> call in calls.ToArray()) call(arg);
        }
    }
}
