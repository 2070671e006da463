using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The maker's image (DorreZo.UI), whose sprite is chosen by name: the sprite is loaded from the
/// resources under that name.
/// </summary>
public class ImageIgloo : Image
{
	[SerializeField]
	private string m_SpriteName;

	public string SpriteName
	{
		get { return m_SpriteName; }
		set { ChangeSprite(value); }
	}

	/// <summary>
	/// Mirrors the image left to right, by the sign of its x scale.
	/// </summary>
	public bool FlipHorizontal
	{
		get { return rectTransform.localScale.x < 0f; }
		set { Flip(value, FlipVertical); }
	}

	/// <summary>
	/// Mirrors the image top to bottom, by the sign of its y scale.
	/// </summary>
	public bool FlipVertical
	{
		get { return rectTransform.localScale.y < 0f; }
		set { Flip(FlipHorizontal, value); }
	}

	public void Flip(bool aHorizontal, bool aVertical)
	{
		Vector3 xScale = rectTransform.localScale;
		xScale.x = aHorizontal ? -Mathf.Abs(xScale.x) : Mathf.Abs(xScale.x);
		xScale.y = aVertical ? -Mathf.Abs(xScale.y) : Mathf.Abs(xScale.y);
		rectTransform.localScale = xScale;
	}

	/// <summary>
	/// An empty name clears the sprite.
	/// </summary>
	public void ChangeSprite(string aSpriteName)
	{
		m_SpriteName = aSpriteName;
		sprite = string.IsNullOrEmpty(aSpriteName) ? null : Resources.Load<Sprite>(aSpriteName);
	}

	/// <summary>
	/// Loads the sprite of the current name again.
	/// </summary>
	public void Refresh()
	{
		ChangeSprite(m_SpriteName);
	}
}
