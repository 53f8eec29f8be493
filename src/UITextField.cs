using UnityEngine;

/// <summary>
/// A text label shown through the TextMesh on the same object. Setting text shows it at once;
/// a changed color shows after ApplyParameters.
/// </summary>
public class UITextField : MonoBehaviour
{
	public Color color = Color.white;

	[SerializeField]
	private string m_strText = "";

	public string text
	{
		get { return m_strText; }
		set
		{
			m_strText = value;
			UpdateText();
		}
	}

	void Awake()
	{
		ApplyParameters();
	}

	/// <summary>
	/// Applies color and text to the TextMesh.
	/// </summary>
	public void ApplyParameters()
	{
		TextMesh textMesh = GetComponent<TextMesh>();
		if (textMesh != null)
		{
			textMesh.color = color;
		}
		UpdateText();
	}

	/// <summary>
	/// Shows the current text again.
	/// </summary>
	public void UpdateText()
	{
		TextMesh textMesh = GetComponent<TextMesh>();
		if (textMesh != null)
		{
			textMesh.text = m_strText;
		}
	}
}
