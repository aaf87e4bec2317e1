// Stand-in for the Unity engine: UnityEngine.EventSystems (the base of the UI components, the event
// system that holds the selected UI object, pointer event data and the pointer handler interfaces).
// The player has no pointer over UI; it selects an object with SetSelectedGameObject.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        // Instantiate copies a UI component as the engine's serializer does: its events come without
        // the listeners added at run time, and its lists are its own.
        internal override Object CloneAsset()
        {
            Object copy = base.CloneAsset();
            for (System.Type t = GetType(); t != typeof(UIBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(this);
                    if (v is Events.UnityEventBase) f.SetValue(copy, System.Activator.CreateInstance(v.GetType()));
                    else if (v is System.Collections.IList list && !(v is System.Array) && f.FieldType.IsGenericType)
                        f.SetValue(copy, System.Activator.CreateInstance(v.GetType(), list));
                }
            return copy;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem active;
        // The scene's event system; one is made on first use, as every UI scene holds one.
        public static EventSystem current
        {
            get
            {
                if (!active) active = new GameObject("EventSystem").AddComponent<EventSystem>();
                return active;
            }
        }
        void OnEnable() { active = this; }
        public GameObject currentSelectedGameObject { get; private set; }
        // The player selects the UI object it clicks, as a pointer click does.
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        // The player draws no UI, so the pointer is never over a UI object.
        public bool IsPointerOverGameObject() => false;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
