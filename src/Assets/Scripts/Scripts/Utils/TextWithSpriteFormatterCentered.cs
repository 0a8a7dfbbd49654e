/*
 * Keeps a text and its sprite centred as a pair: the text shifts by half a sprite width from its
 * first position and the sprite sits beside it. Each call works from that saved position, so
 * repeated calls do not drift.
 */
using UnityEngine;

public class TextWithSpriteFormatterCentered : TextWithSpriteFormatter {
	private Vector3 _defaultLocalPosition;
	private bool _defaultPositionToken;

	protected override void Format ()
	{
		tk2dBaseSprite s;
		// An inactive sprite leaves the layout untouched.
		if (GetSprite (out s) && s.gameObject.activeInHierarchy) 
		{
			var parent = _textMeshController.transform;
			// The text's first local position is saved once and serves as the base for every later
			// call.
			if (!_defaultPositionToken) 
			{
				_defaultLocalPosition = parent.localPosition;
				_defaultPositionToken = true;
			}
			Vector3 defaultPosition;
			// The saved local position is turned into world space through the text's parent, or
			// used as it is when the text has no parent.
			if (parent.parent != null) 
			{
				defaultPosition = parent.parent.TransformPoint(_defaultLocalPosition);
			} 
			else 
			{
				defaultPosition = _defaultLocalPosition;
			}
			var data = new TextWithSpriteFormatterData (s, _textMeshController, _right);
			var parentPos = new Vector3 ();
			parentPos.x = defaultPosition.x + data.CenterOffset;
			parentPos.y = parent.position.y;
			parentPos.z = parent.position.z;
			parent.position = parentPos;

			var childPos = new Vector3 ();
			// With text 100 wide, sprite extent 10 and the default factor, SpriteOffset is 65 and
			// CenterOffset is 10, so the sprite lands 55 to the left of the base point.
			childPos.x = data.CenterOffset - data.SpriteOffset;
			childPos.y = _spriteTransform.localPosition.y;
			childPos.z = _spriteTransform.localPosition.z;
			if (_spriteTransform.parent != null) 
			{
				// The base point is expressed in the sprite parent's space so the sprite lines up
				// with the shifted text.
				childPos.x += _spriteTransform.parent.InverseTransformPoint(defaultPosition).x;
			}
			else 
			{
				childPos.x += defaultPosition.x;
			}

			_spriteTransform.localPosition = childPos;
		}
	}
}
