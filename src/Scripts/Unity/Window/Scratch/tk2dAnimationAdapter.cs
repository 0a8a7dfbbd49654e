/*
 * Copies the public color and scale fields onto a tk2d sprite and/or text mesh on the same object
 * every frame, in edit mode too, so values written to those fields show on screen. Start seeds the
 * fields from the components, so nothing changes until the fields are edited. When both components
 * exist, the text mesh's values are the ones seeded.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour {

    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    private tk2dBaseSprite sprite;
    private tk2dTextMesh textMesh;

    void Start() {
        sprite = GetComponent<tk2dBaseSprite>();
        textMesh = GetComponent<tk2dTextMesh>();

        if (sprite != null) {
            color = sprite.color;
            scale = sprite.scale;
        }

        if (textMesh != null) {
            color = textMesh.color;
            scale = textMesh.scale;
        }
    }

    void Update() {
        DoUpdate();
    }

    void DoUpdate() {
        if (sprite != null) {
            // The sprite is written only when its color or scale differs from the fields.
            if (sprite.color != color || sprite.scale != scale) {
                sprite.color = color;
                sprite.scale = scale;
            }
        }
        if (textMesh != null) {
            // Only the property that differs is set, and the text mesh is committed only after a
            // real change.
            if (textMesh.color != color || textMesh.scale != scale) {
                if (textMesh.color != color) {
                    textMesh.color = color;
                }
                if (textMesh.scale != scale) {
                    textMesh.scale = scale;
                }
                textMesh.Commit();
            }
        }
    }
}
