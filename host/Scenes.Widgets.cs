// The scratch lottery's button on the map (a builder added to the map's own), and the widgets that windows hold: the level windows' seashell panel, the text input.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The button "ScratchLotteryButton": opens the scratch lottery; it pulses while the player has tickets.</summary>
    [Scene("map", Order = 1)]
    private static void BuildMapScratchButton()
    {
        GameObject button = Root("ScratchLotteryButton", typeof(tk2dUIItem), typeof(BoxCollider), typeof(ScaleAnimation), typeof(ScratchLotteryButton));
        button.GetComponent<ScratchLotteryButton>().scaleAnimation = button.GetComponent<ScaleAnimation>();
    }

    /// <summary>
    /// The seashell panel "_seashellPanel" of a level window: three seashells "Seashell1".."Seashell3" in a row. The win
    /// window's is animated: the new seashell flies in from below to its place, fast at first, then the panel reports the end.
    /// </summary>
    public static SeashellPanel LevelSeashells(GameObject window, bool animated)
    {
        GameObject panel = Child(window, "_seashellPanel", animated ? typeof(SeashellPanelAnimated) : typeof(SeashellPanel));
        GameObject[] seashells = new GameObject[3];
        Transform[] starts = new Transform[3];
        for (int i = 0; i < seashells.Length; i++)
        {
            seashells[i] = Child(panel, "Seashell" + (i + 1), typeof(tk2dSprite));
            seashells[i].transform.localPosition = new Vector3((i - 1) * 80f, 0f, 0f);
            if (animated)
            {
                starts[i] = Child(panel, "Start" + (i + 1)).transform;
                starts[i].localPosition = new Vector3((i - 1) * 80f, -400f, 0f);
            }
        }
        SeashellPanel component = panel.GetComponent<SeashellPanel>();
        Set(component, "_seashellsGameObject", seashells);
        if (animated)
        {
            GameObject flying = Child(panel, "AnimatedSeashell", typeof(tk2dSprite));
            flying.SetActive(false);
            Set(component, "_startPositions", starts);
            Set(component, "_targets", seashells.Select(s => s.transform).ToArray());
            Set(component, "_animatedSeashell", flying.transform);
            // The speed, by the part of the way left: 900 a second at the start, 300 at the end.
            Set(component, "_speedCurve", AnimationCurve.Linear(0f, 300f, 1f, 900f));
        }
        return component;
    }

    /// <summary>
    /// A text input field (as the friends window's search holds it): a tap on "InputButton" opens the keyboard; the typed
    /// text shows in "InputLabel" (clipped to fieldLength), "EmptyLabel" shows emptyDisplayText when there is none, and
    /// the cursor and the selected state show while it has the focus.
    /// </summary>
    public static tk2dUITextInputCustom TextInput(GameObject parent, string name, string emptyDisplayText)
    {
        GameObject field = Child(parent, name);
        GameObject unselected = Child(field, "UnselectedState");
        GameObject selected = Child(field, "SelectedState");
        tk2dUIItem button = Button(field, "InputButton", typeof(BoxCollider));
        TextMeshController input = Child<TextMeshController>(field, "InputLabel");
        TextMeshController empty = Child<TextMeshController>(field, "EmptyLabel");
        // The labels' text meshes are linked in the prefab: the field writes to them in its Awake, before theirs.
        input.TextMesh = input.GetComponent<tk2dTextMesh>();
        empty.TextMesh = empty.GetComponent<tk2dTextMesh>();
        GameObject cursor = Child(field, "Cursor");
        tk2dUITextInputCustom component = field.AddComponent<tk2dUITextInputCustom>();
        component.selectionBtn = button;
        component.inputLabel = input;
        component.emptyDisplayLabel = empty;
        component.unSelectedStateGO = unselected;
        component.selectedStateGO = selected;
        component.cursor = cursor;
        component.emptyDisplayText = emptyDisplayText;
        component.fieldLength = 10f;
        return component;
    }
}
