// Stand-in for the Unity engine's UnityEngine.UI, not the engine: a Text keeps its string and
// draws nothing.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }
}
