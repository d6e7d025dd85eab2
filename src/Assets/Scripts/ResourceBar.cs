/*
 * Shows a value as the fill amount of its assigned UI image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceBar : MonoBehaviour {

	public void SetValue (float value) {
		_image.fillAmount = value;
	}

	[SerializeField]	private Image _image;
}
