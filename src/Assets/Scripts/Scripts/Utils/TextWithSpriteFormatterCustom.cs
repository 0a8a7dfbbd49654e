/*
 * Uses a serialized sprite offset factor in place of the default 1.5 when working out how far the
 * sprite sits from the text.
 */
using UnityEngine;

public class TextWithSpriteFormatterCustom : TextWithSpriteFormatter {
	[SerializeField]
	private float _spriteOffsetFactor;

	protected override TextWithSpriteFormatterData CalclulateData(tk2dBaseSprite sprite)
	{
		return new TextWithSpriteFormatterData (sprite, _textMeshController, _right, _spriteOffsetFactor);	
	}

}
