// Stand-in for the engine's UI kit (UnityEngine.UI): the Image state src sets; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        private float fill = 1f;

        // Kept within 0..1, as the engine does.
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }
}
