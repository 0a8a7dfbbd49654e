/*
 * Computes how far a sprite sits from the centre of a text, and how far to shift the pair to
 * centre them.
 */
using UnityEngine;

public class TextWithSpriteFormatterData {
	public float CenterOffset;
	public float SpriteOffset;

	public TextWithSpriteFormatterData(tk2dBaseSprite sprite, TextMeshController text, bool right, float spriteOffsetFactor = 1.5f)
	{
		var directionFactor = right ? -1f : 1f;
		var textHalfSize = text.GetWidth()/2f;
		var spriteHalfSize = sprite.GetBounds().extents.x;
		// With text 100 wide, sprite extent 10 and factor 1.5 on the left, SpriteOffset is 65 and
		// CenterOffset is 10; _right flips both signs.
		SpriteOffset = (textHalfSize + spriteHalfSize * spriteOffsetFactor) * directionFactor;
		CenterOffset = (spriteHalfSize) * directionFactor;
	}
}
