// Stand-in for Unity UI's components (the engine is not here); they keep their values, nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        // host: presses only an interactable button
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color { internal get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public float fillAmount { get; set; } = 1;
        public Sprite sprite { get; set; }

        public void SetNativeSize() { }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }
}
