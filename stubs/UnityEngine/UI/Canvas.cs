// Stand-in for the engine's Canvas and CanvasGroup (namespace UnityEngine, as the engine has
// them): nothing is drawn; each keeps what was set. Selectable reads CanvasGroup.interactable.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
