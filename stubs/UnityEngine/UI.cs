// Stand-in for the engine's UnityEngine.UI namespace: src imports it but draws with NGUI, so only the base of its widgets stands here.
namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
	}
}
