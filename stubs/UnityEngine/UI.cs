// Stand-in for Unity's engine (UnityEngine.UI): UI components that hold their state and draw
// nothing. Not Unity's code.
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

    public class ScrollRect : Behaviour
    {
        public Vector2 velocity;
    }
}
