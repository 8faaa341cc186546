/*
 * Switches this object's UITexture between two assigned textures: _checkBox1 for on and _checkBox2
 * for off.
 */
using UnityEngine;

public class CheckBoxUITexture : MonoBehaviour
{
	public Texture2D _checkBox1;
	public Texture2D _checkBox2;

	public void CheckBoxOn ()
	{
		GetComponent<UITexture>().mainTexture = _checkBox1;
	}

	public void CheckBoxOff ()
	{
		GetComponent<UITexture>().mainTexture = _checkBox2;
	}
}
