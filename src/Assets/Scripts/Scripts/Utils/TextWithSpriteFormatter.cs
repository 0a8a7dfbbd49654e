/*
 * Places a sprite beside a text label by moving the sprite's x away from the text position by the
 * offset from TextWithSpriteFormatterData. The sprite goes to the left by default, or to the right
 * when _right is set. Subclasses change the layout or the offset factor.
 */
using UnityEngine;

public class TextWithSpriteFormatter : MonoBehaviour {
	[SerializeField]
	protected Transform _spriteTransform;
	[SerializeField]
	protected TextMeshController _textMeshController;
	[SerializeField]
	protected bool _right;

	public void FormatText()
	{
		Format ();
	}

	protected virtual void Format()
	{
		tk2dBaseSprite s;
		// With no sprite under the sprite transform, nothing moves.
		if (GetSprite (out s)) {
			var data = CalclulateData(s);
			var textPos = _textMeshController.transform.position;
			var spritePos = new Vector3(textPos.x - data.SpriteOffset, _spriteTransform.position.y, _spriteTransform.position.z);
			_spriteTransform.position = spritePos;
		}
	}

	protected bool GetSprite(out tk2dBaseSprite sprite)
	{
		sprite = _spriteTransform.GetComponentInChildren<tk2dBaseSprite>();
		return sprite != null;
	}

	public void SetText(string text)
	{
		// The text is committed before formatting, so the layout measures the new width.
		_textMeshController.Text = text;
		_textMeshController.Commit ();
		FormatText ();
	}

	protected virtual TextWithSpriteFormatterData CalclulateData(tk2dBaseSprite sprite)
	{
		return new TextWithSpriteFormatterData (sprite, _textMeshController, _right);	
	}
}
