// The scene "game" as the host builds it: the level's field (FieldController with its generator, tile pool, item prefabs, particles, hint, tutorial and boosters), the task panel (TaskController) and the in-level GUI.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static partial class Scenes
{
    public const int FieldSize = 8;

    /// <summary>
    /// A level: the field's tiles lie under "Field/Tiles", tile (i, j) at (80 i, -80 j) (i the column, j the row, from
    /// the top left); the background cells, the prefab of each item the generator and the turn mechanics make, the
    /// particles of the field and of the goals where the tiles lie. The task panel shows the moves (or seconds), the
    /// points, 3 stars and up to 4 goals; the moves left fly to the field as stars at a win. The GUI has the exit and
    /// settings buttons and the booster buttons TornadoButton, DolphinButton and HoopButton. The host names each tile
    /// that can be tapped "Tile{i}_{j}" after where it stands, and prints the board when it stands still (TileView).
    /// </summary>
    [Scene("game")]
    private static void BuildGame()
    {
        GameObject field = Root("Field", typeof(FieldController), typeof(FieldGenerator), typeof(HintController),
            typeof(FieldWindowsHelper), typeof(FieldTutorialsContoller), typeof(TileView));
        FieldController controller = field.GetComponent<FieldController>();
        FieldGenerator generator = field.GetComponent<FieldGenerator>();

        // The tiles, the back layer (jars), the background and the particles lie together; the generator moves them for a smaller board.
        Transform tiles = Child(field, "Tiles").transform;
        tiles.localPosition = new Vector3(-(FieldSize - 1) * BaseItem.ITEM_STEP / 2f, (FieldSize - 1) * BaseItem.ITEM_STEP / 2f, 0f);
        controller.FieldParent = tiles;
        generator.FieldParent = tiles;
        GameObject back = Child(tiles.gameObject, "Back");
        back.transform.localPosition = new Vector3(0f, 0f, 1f);
        generator.FieldBackgroundParent = back.transform;
        GameObject taskParticles = Child(field, "TaskParticles", typeof(TaskParticlesController));
        taskParticles.transform.localPosition = tiles.localPosition;
        generator.FieldTaskParticlesParent = taskParticles.transform;
        taskParticles.GetComponent<TaskParticlesController>().ParticlePrefab = Effect("TaskParticle", true);
        FieldParticlesController particles = Child<FieldParticlesController>(tiles.gameObject, "Particles");
        particles.BubblesPrefab = Effect("Bubbles", false);
        particles.JarBreakPrefab = Effect("JarBreak", false);
        particles.JarCrackPrefab = Effect("JarCrack", false);
        particles.ConchPrefab = Effect("ConchShards", true);
        particles.LightningPrefab = Effect("Lightning", false);
        particles.EchinusExplosionPrefab = Effect("EchinusExplosion", false);

        // The background cells, one line a row: a hole hides its cell.
        GameObject background = Child(tiles.gameObject, "Background");
        background.transform.localPosition = new Vector3(0f, 0f, 2f);
        generator.BackgroundLines = new BackgroundCellLine[FieldSize];
        for (int j = 0; j < FieldSize; j++)
        {
            generator.BackgroundLines[j] = new BackgroundCellLine { Item = new GameObject[FieldSize] };
            for (int i = 0; i < FieldSize; i++)
            {
                GameObject cell = Child(background, "Cell" + i + "_" + j, typeof(tk2dSprite));
                cell.transform.localPosition = new Vector3(i * BaseItem.ITEM_STEP, -j * BaseItem.ITEM_STEP, 0f);
                generator.BackgroundLines[j].Item[i] = cell;
            }
        }

        // The fish come from the pool; every other item from its prefab.
        GameObject fish = Prefab("Fish", typeof(Fish));
        // Where the star of a star goal sits on the fish: for the round fish (red, blue, orange, white), for the others.
        Set(fish.GetComponent<Fish>(), "starIndictaionPositions", new[] { new Vector3(22f, 22f, -1f), new Vector3(-22f, 22f, -1f) });
        Child<TilePoolController>(field, "TilePool").TilePrefab = fish;
        generator.HolePrefab = Prefab("Hole", typeof(Hole));
        generator.BootPrefab = Prefab("Boot", typeof(Boot));
        generator.JarPrefab = Prefab("Jar", typeof(Jar));
        generator.BottlePrefab = Prefab("Bottle", typeof(Bottle));
        generator.WheelPrefab = Prefab("Wheel", typeof(Wheel));
        generator.AnchorPrefab = Prefab("Anchor", typeof(FieldAnchor));
        generator.TurtlePrefab = Prefab("Turtle", typeof(Turtle));
        generator.CoralPrefab = Prefab("Coral", typeof(Coral));
        generator.CrabPrefab = Prefab("Crab", typeof(Crab));
        generator.ActiniaPrefab = Prefab("Actinia", typeof(Actinia));
        generator.ActiniaPrefab.GetComponent<Actinia>().StarParticlePrefab = Prefab("ActiniaStar", typeof(ActiniaParticle));
        generator.OctopusPrefab = Boss("Octopus", typeof(Octopus));
        generator.LilyBoss = Boss("LilyBoss", typeof(LilyBoss));
        // The Lily boss shows one mesh per state (above 70% of its lives, above 30%, below).
        Set(generator.LilyBoss.GetComponent<LilyBoss>(), "_stateMeshes", new[] { new Mesh(), new Mesh(), new Mesh() });
        generator.BossTossPrefab = Prefab("BombToss", typeof(BombToss));
        generator.EelPrefab = Prefab("Eel", typeof(Eel));
        generator.EelNestPrefab = Prefab("EelNest", typeof(EelNest));
        generator.SheafPrefab = Prefab("Sheaf", typeof(Sheaf));
        generator.LifebuoyPrefab = Prefab("Lifebuoy", typeof(Lifebuoy));

        // The task panel above the field: moves, points, stars and goals; the win's stars fly from the moves to the field.
        GameObject panel = Root("TaskPanel", typeof(TaskController), typeof(TaskPanelController));
        panel.transform.localPosition = new Vector3(0f, 440f, 0f);
        TaskController tasks = panel.GetComponent<TaskController>();
        tasks.StepsText = Child<TextMesh>(panel, "StepsText");
        tasks.PointsText = Child<TextMesh>(panel, "PointsText");
        tasks.StarsSprites = new[] { 1, 2, 3 }.Select(i => Child<tk2dSprite>(panel, "Star" + i)).ToArray();
        // The debug buttons that win or lose at once are hidden in the game.
        tasks.WinButton = Button(panel, "WinButton");
        tasks.WinButton.gameObject.SetActive(false);
        tasks.LooseButton = Button(panel, "LooseButton");
        tasks.LooseButton.gameObject.SetActive(false);
        GameObject nodes = Child(panel, "Goals");
        Set(panel.GetComponent<TaskPanelController>(), "nodes", new[] { 1, 2, 3, 4 }.Select(i => Child<TaskPanelNode>(nodes, "Goal" + i)).ToArray());
        TaskStarEmmiter emmiter = Child<TaskStarEmmiter>(panel, "StarEmmiter");
        emmiter.StarPrefab = Prefab("EmmitedStar", typeof(EmmitedStar));
        emmiter.StarPrefab.GetComponent<EmmitedStar>().StarTransform = Child(emmiter.StarPrefab, "Star", typeof(tk2dSprite)).transform;
        emmiter.StartPoint = tasks.StepsText.transform;
        emmiter.TargetPoint = field.transform;

        // The GUI: exit and settings, the boosters.
        GameObject gui = Root("FieldGUI", typeof(FieldGUIController), typeof(FieldBonusPanel));
        FieldGUIController guiController = gui.GetComponent<FieldGUIController>();
        guiController.ExitButton = Button(gui, "ExitButton");
        guiController.SettingsButton = Button(gui, "SettingsButton");
        guiController.WindowPoint = Child(gui, "WindowPoint").transform;
        guiController.WindowPoint.localPosition = new Vector3(0f, 0f, -100f);
        FieldBonusPanel boosters = gui.GetComponent<FieldBonusPanel>();
        boosters.TornadoButton = Button(gui, "TornadoButton");
        boosters.DolphinButton = Button(gui, "DolphinButton");
        boosters.HoopButton = Button(gui, "HoopButton");
        // The boosters show only while they run.
        controller.Tornado = Child<Tornado>(gui, "Tornado");
        controller.Tornado.gameObject.SetActive(false);
        boosters.Dolphin = Child<Dolphin>(gui, "Dolphin");
        boosters.Dolphin.gameObject.SetActive(false);
        boosters.Hoop = Child<Hoop>(gui, "Hoop");
        boosters.Hoop.gameObject.SetActive(false);
    }

    /// <summary>A prefab of a particle effect, with a sprite under it when the effect shows one (a goal's icon, a shard).</summary>
    private static GameObject Effect(string name, bool withSprite)
    {
        GameObject effect = Prefab(name, typeof(ParticleSystem));
        if (withSprite)
        {
            Child(effect, "Sprite", typeof(tk2dSprite));
        }
        return effect;
    }

    /// <summary>A boss prefab: its lives bar goes from red (no lives) to green (all lives).</summary>
    private static GameObject Boss(string name, Type type)
    {
        GameObject boss = Prefab(name, type);
        BaseBoss component = (BaseBoss)boss.GetComponent(type);
        component.BarColors = new[] { new Color(1f, 0f, 0f), new Color(0f, 1f, 0f) };
        Set(component, "_damageSpeed", 1f);
        return boss;
    }
}

/// <summary>
/// The host's view of the field, for typed taps: names each tile that can be tapped (a fish, a lifebuoy, a turtle, an
/// actinia) "Tile{i}_{j}" after where it stands, and prints the board when it stands still and has changed: a letter a
/// fish (R G B Y P O W), a mark for a super fish (- | + *) or a fish that cannot be swapped (#), "." no tile, the other
/// items by name (Tur a turtle, Nst an eel nest, Boo a boot, LfR a red lifebuoy ...).
/// </summary>
public class TileView : MonoBehaviour
{
    private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    private string _printed;

    private void LateUpdate()
    {
        FieldController field = GetComponent<FieldController>();
        BaseItem[,] main = (BaseItem[,])typeof(FieldController).GetField("_mainField", Private).GetValue(field);
        if (main == null)
        {
            return;
        }
        foreach (BaseItem item in field.FieldParent.GetComponentsInChildren<BaseItem>())
        {
            if ((item is SelectableItem || item is Actinia) && item.Coords != null)
            {
                item.gameObject.name = "Tile" + item.Coords.I + "_" + item.Coords.J;
            }
        }
        if (field.GetInputLockedState() || field.TaskController.GetIsWinState() || field.TaskController.GetIsLooseState())
        {
            return;
        }
        StringBuilder board = new StringBuilder("[board] moves " + field.TaskController.StepsText.text + ", points " + field.TaskController.PointsText.text + "\n      ");
        for (int i = 0; i < Scenes.FieldSize; i++)
        {
            board.Append(i.ToString().PadRight(4));
        }
        for (int j = 0; j < Scenes.FieldSize; j++)
        {
            board.Append("\n   " + j + "  ");
            for (int i = 0; i < Scenes.FieldSize; i++)
            {
                board.Append(Cell(main[i, j]).PadRight(4));
            }
        }
        string text = board.ToString();
        if (text != _printed)
        {
            _printed = text;
            Console.WriteLine(text);
        }
    }

    private static string Cell(BaseItem item)
    {
        if (item == null || item.Type == ItemType.Hole)
        {
            return ".";
        }
        Fish fish = item as Fish;
        if (fish == null || !FieldController.IsFish(fish.Type))
        {
            switch (item.Type)
            {
                case ItemType.RunFish:
                    return "*";
                case ItemType.EelNest:
                    return "Nst";
                case ItemType.LifebuoyRed:
                    return "LfR";
                case ItemType.LifebuoyBlue:
                    return "LfB";
                default:
                    return item.Type.ToString().Substring(0, 3);
            }
        }
        string cell = fish.Type.ToString().Substring(4, 1);
        switch (fish.GetSuperType())
        {
            case FigureType.LongHorizontal:
                cell += "-";
                break;
            case FigureType.LongVertical:
                cell += "|";
                break;
            case FigureType.Cross:
                cell += "+";
                break;
            case FigureType.SuperLong:
                cell += "*";
                break;
        }
        return fish.IsSimple() && !fish.IsOnSeaweed() ? cell : cell + "#";
    }
}
