/// <summary>
/// Popup behaviour that downloads an image from a URL and shows it at its own pixel size inside a
/// scroll panel, then closes through the shared popup manager.
/// </summary>
public class EndHelpPopup : UnityEngine.MonoBehaviour {
	public EndHelpPopup() {
	}
	private void Start() {
	}
	public void SetTexture(string textureUrl) {
		base.StartCoroutine(CommonWebRequest.Texture(
			textureUrl,
			new System.Action<UnityEngine.Texture2D>((UnityEngine.Texture2D texture) =>
			{
				// The texture and its size are set only when the request coroutine invokes this
				// callback.
				base.transform.Find("ScrollPanel/InfoTexture").GetComponent<UITexture>().mainTexture = texture;
				base.transform.Find("ScrollPanel/InfoTexture").GetComponent<UITexture>().height = texture.height;
				base.transform.Find("ScrollPanel/InfoTexture").GetComponent<UITexture>().width = texture.width;
			}),
			0,
			0));
	}
	public void OnCloseButton() {
		CommonPopupManager.ClosePopup();
	}
}
