/*
 * Shows the application version, prefixed with "Ver. ", on this object's text.
 */
using UnityEngine;
using TMPro;

public class SetVersionText : MonoBehaviour
{
	private TextMeshProUGUI versionText;

	void Start()
	{
		versionText = GetComponent<TextMeshProUGUI>();
		versionText.text = "Ver. " + Application.version;
	}
}
