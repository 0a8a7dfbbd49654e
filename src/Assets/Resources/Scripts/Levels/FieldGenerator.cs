/*
 * Builds a level's starting board. It loads the current level and shifts the field and particle
 * parents so a smaller grid is centered. It then builds cumulative color probability ranges from
 * the level's chances and rerolls random-fish cells until the board has no ready three-in-a-row.
 * Last, it creates an item object for each cell: fish come from the tile pool and get modifiers
 * from the level's per-cell layers, obstacles are instantiated from prefabs, and back-layer jars
 * go into a separate grid. The range tables and color list built by PrepareGeneration are shared
 * state that GetRandomizedItem and GetAvailableFishColors read later, so PrepareGeneration must
 * run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FieldGenerator : MonoBehaviour
{
    /// <summary>
    /// Upper bound on board rerolls in RandomizeField before it gives up and keeps the last
    /// attempt.
    /// </summary>
    private const int RANDOM_ITERATIONS = 500;
    /// <summary>
    /// Size of one cell in local units, used to center grids smaller than the full board.
    /// </summary>
    private const int ITEM_STEP = 80;
    
    public Transform FieldParent;
    public Transform FieldBackgroundParent;
    public Transform FieldTaskParticlesParent;

    public TilePoolController PoolController;
    public FieldController FieldController;
    public BackgroundCellLine[] BackgroundLines;

    public GameObject HolePrefab;
    public GameObject BootPrefab;
    public GameObject JarPrefab;
    public GameObject BottlePrefab;
    public GameObject WheelPrefab;
    public GameObject AnchorPrefab;
    public GameObject TurtlePrefab;
    public GameObject CoralPrefab;
    public GameObject CrabPrefab;
    public GameObject ActiniaPrefab;
    public GameObject OctopusPrefab;
    public GameObject BossTossPrefab;
    public GameObject EelPrefab;
    public GameObject EelNestPrefab;
    public GameObject SheafPrefab;
    public GameObject LilyBoss;
    public GameObject LifebuoyPrefab;

    int _newItemCounter = 0;

    private BaseItem[,] _mainField;
    private BaseItem[,] _backField;

    /// <summary>
    /// _rangesMin[i] to _rangesMax[i] is the half-open slice of [0, _maxRange) owned by color index
    /// i; both are -1 when that color has zero chance.
    /// </summary>
    float[] _rangesMax;
    float[] _rangesMin;
    float _maxRange;
    /// <summary>
    /// Per-color weights from the level, indexed in the same order as GetItemTypeFromIndex.
    /// </summary>
    float[] _chances;
    /// <summary>
    /// Colors with a positive chance, in index order; RandomizeField draws from this list with
    /// equal odds, ignoring the weights.
    /// </summary>
    List<ItemType> _avaliableColors;
           

    public LevelFieldData GenerateField(BaseItem[,] mainField, BaseItem[,] backField)
    {
        // Delegates to the normal generator, which loads the level itself; the passed arrays are
        // filled in place with the created items.
        return GenerateNormalField(mainField, backField);
    }

    /// <summary>
    /// Resets and rebuilds the shared range tables and color list on every call, so a new level
    /// keeps nothing from the previous one, and returns the same level object.
    /// </summary>
    public LevelFieldData PrepareGeneration(LevelFieldData loadedField)
    {
        _rangesMax = new float[LevelFieldData.COLORS];
        _rangesMin = new float[LevelFieldData.COLORS];
        _maxRange = 0;

        _chances = loadedField.Chances;
        _avaliableColors = new List<ItemType>();

        for (int i = 0; i < loadedField.Chances.Length; i++)
        {
            _rangesMax[i] = -1;
            _rangesMin[i] = -1;

            // Chances are laid end to end: with 0.5, 0 and 0.3 for the first three colors, red
            // gets [0, 0.5), green keeps the -1 markers, blue gets [0.5, 0.8) and _maxRange ends
            // at 0.8.
            if (loadedField.Chances[i] > 0.0f)
            {
                _rangesMin[i] = _maxRange;
                _rangesMax[i] = _maxRange + loadedField.Chances[i];

                _maxRange = _rangesMax[i];

                _avaliableColors.Add(GetItemTypeFromIndex(i));
            }
        }

        return loadedField;
    }

    private LevelFieldData GenerateNormalField(BaseItem[,] mainField, BaseItem[,] backField)
    {        
        LevelFieldData loadedField = AppController.GetInstance().LoadCurrentLevel();
                
        // Centers a smaller level. For a level two columns and two rows smaller than the full
        // board, delta is 2*80/2 = 80 and height is 160, so both parents move 80 right and 80
        // down. The offset is added to the current position, so each call shifts again.
        int delta = (Constants.TILES_HORIZONTAL - loadedField.Columns) * ITEM_STEP / 2;
        int height = (Constants.TILES_VERTICAL - loadedField.Rows) * ITEM_STEP;
        FieldParent.transform.localPosition += new Vector3(delta, -height / 2);
        FieldTaskParticlesParent.transform.localPosition += new Vector3(delta, -height / 2);

        // PrepareGeneration must precede RandomizeField, which draws random fish from
        // _avaliableColors.
        PrepareGeneration(loadedField);
        RandomizeField(loadedField);
        GeneratePrefabs(loadedField, mainField, backField);

        return loadedField;
    }

    public ItemType GetRandomizedItem()
    {
        return GenerateNormalRandomizedItem();        
    }

    ItemType GenerateNormalRandomizedItem()
    {
        // Weighted pick: with ranges red [0, 0.5) and blue [0.5, 0.8), a roll of 0.6 lands in
        // blue. Unity's float Random.Range can return _maxRange itself, and when every chance is
        // zero _maxRange is 0; in those cases no slice matches and the fallback below is returned.
        float range = Random.Range(0, _maxRange);

        for (int i = 0; i < _chances.Length; i++)
        {
            if (_rangesMax[i] >= 0 && _rangesMin[i] >= 0)
            {
                if (range >= _rangesMin[i] && range < _rangesMax[i])
                {
                    return GetItemTypeFromIndex(i);
                }
            }
        }

        return ItemType.FishBlue;
    }

    ItemType GetEqualRandomizedItem()
    {
        // Equal odds among allowed colors regardless of their weights; the list must be non-empty.
        int randNum = Random.Range(0, _avaliableColors.Count);
        return _avaliableColors[randNum];
    }

    public List<ItemType> GetAvailableFishColors()
    {
        // Returns the live list, so a caller that modifies it changes what later draws can
        // produce.
        return _avaliableColors;
    }

    /// <summary>
    /// Index order here defines the meaning of each slot in Chances, _rangesMin and _rangesMax;
    /// out-of-range indexes fall back to red.
    /// </summary>
    private ItemType GetItemTypeFromIndex(int i)
    {
        switch (i)
        {
            case 0:
                return ItemType.FishRed;
            case 1:
                return ItemType.FishGreen;
            case 2:
                return ItemType.FishBlue;
            case 3:
                return ItemType.FishYellow;
            case 4:
                return ItemType.FishPurple;
            case 5:
                return ItemType.FishOrange;
            case 6:
                return ItemType.FishWhite;
            default:
                return ItemType.FishRed;
        }
    }

    /// <summary>
    /// Reverse of GetItemTypeFromIndex; any non-fish type stays at index 0, so it is judged by
    /// red's chance.
    /// </summary>
    private bool IsCanGenerateItem(ItemType type)
    {
        int index = 0;

        switch (type)
        {
            case ItemType.FishRed:
                index = 0;
                break;
            case ItemType.FishGreen:
                index = 1;
                break;
            case ItemType.FishBlue:
                index = 2;
                break;
            case ItemType.FishYellow:
                index = 3;
                break;
            case ItemType.FishPurple:
                index = 4;
                break;
            case ItemType.FishOrange:
                index = 5;
                break;
            case ItemType.FishWhite:
                index = 6;
                break;
        }

        if (_chances[index] > 0)
        {
            return true;
        }

        return false;
    }

    public void RandomizeField(LevelFieldData loadedField)
    {
        // The same array is refilled on each try and, on success, handed to the level data as its
        // main field.
        ItemType[,] tempField = new ItemType[Constants.TILES_HORIZONTAL, Constants.TILES_VERTICAL];

        // Each try rerolls every RandomFish cell independently while fixed cells are copied as
        // they are, so a fixed three-in-a-row can never be removed and every try then fails.
        for (int k = 0; k < RANDOM_ITERATIONS; k++)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
            {
                for (int j = 0; j < Constants.TILES_VERTICAL; j++)
                {
                    tempField[i, j] = loadedField.MainField[i, j];
                    if (loadedField.MainField[i, j] == ItemType.RandomFish)
                    {
                        tempField[i, j] = GetEqualRandomizedItem();
                    }
                }
            }

            if (CheckGeneration(tempField))
            {
                loadedField.MainField = tempField;                
                return;
            }
        }

        // After RANDOM_ITERATIONS failed tries the last roll is kept and only an error is logged,
        // so the board may start with a match.
        loadedField.MainField = tempField;
        Debug.LogError("cannot create field setup without combinations");
    }

    /// <summary>
    /// Returns true only when no cell ends a vertical or horizontal run of three equal fish.
    /// </summary>
    public bool CheckGeneration(ItemType[,] field)
    {
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (CheckFieldGeneration(i, j, field[i, j], field))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private void GeneratePrefabs(LevelFieldData loadedField, BaseItem[,] mainField, BaseItem[,] backField)
    {
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                // Front layer: each cell's type picks how its item is created; types not listed,
                // including empty cells, leave mainField[i, j] as it was.
                switch (loadedField.MainField[i, j])
                {
                    case ItemType.FishRed:
                    case ItemType.FishGreen:
                    case ItemType.FishBlue:
                    case ItemType.FishYellow:
                    case ItemType.FishPurple:
                    case ItemType.FishOrange:
                    case ItemType.FishWhite:

                        // Fish are taken from the tile pool rather than instantiated, and after
                        // Init the level's per-cell layers add package, star, aquarium, conch,
                        // oil, echinus, seaweed and rock states.
                        mainField[i, j] = PoolController.GetFreeItem();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, loadedField.MainField[i, j], FieldController);

                        Fish fish = mainField[i, j] as Fish;

                        if (loadedField.Package[i, j])
                        {
                            fish.SetPackageState(true);
                        }

                        if (loadedField.Star[i, j])
                        {
                            fish.SetStarState(true);
                        }
                        if (loadedField.Aquarium[i, j] > 0)
                        {
                            fish.SetAquariumState(loadedField.Aquarium[i, j]);
                        }
                        if (loadedField.Conch[i, j] > 0)
                        {
                            fish.SetConchLevel(loadedField.Conch[i, j]);
                        }
                        if (loadedField.Oil[i, j])
                        {
                            fish.SetOilState(true);
                        }
                        if (loadedField.Echinus[i, j] > 0)
                        {
                            fish.SetEchinusState(loadedField.Echinus[i, j]);
                        }
                        if (loadedField.Seaweed[i, j])
                        {
                            fish.SetSeaweedState(true);
                        }
                        if (loadedField.Rocks[i, j])
                        {
                            fish.SetSandState(true, false);
                        }
                        break;
                    case ItemType.Hole:
                        mainField[i, j] = GenerateHole();
                        // A hole also hides its background cell; BackgroundLines is indexed by row
                        // j first, then column i.
                        BackgroundLines[j].Item[i].SetActive(false);
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Hole, FieldController);
                        break;
                    case ItemType.Boot:
                        mainField[i, j] = GenerateBoot();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Boot, FieldController);
                        break;
                    case ItemType.Bottle:
                        mainField[i, j] = GenerateBottle();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Bottle, FieldController);
                        break;
                    case ItemType.Wheel:
                        mainField[i, j] = GenerateWheel();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Wheel, FieldController);
                        break;
                    case ItemType.Anchor:
                        mainField[i, j] = GenerateAnchor();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Anchor, FieldController);
                        break;
                    case ItemType.Turtle:
                        mainField[i, j] = GenerateTurtle();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Turtle, FieldController);
                        break;
                    case ItemType.Coral:
                        mainField[i, j] = GenerateCoral();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Coral, FieldController);
                        break;
                    case ItemType.Actinia:
                        mainField[i, j] = GenerateActinia();                        
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Actinia, FieldController);                        
                        break;
                    case ItemType.EelNest:
                        // The nest gets its level-specific data through InitNest after the common
                        // Init.
                        EelNest nest = GenerateEelNest();                        
                        mainField[i, j] = nest;                        
                        nest.Init(new ItemCoords(i, j), FieldParent, ItemType.EelNest, FieldController);
                        nest.InitNest(loadedField.EelNest[i, j]);
                        break;
                    case ItemType.Sheaf:
                        mainField[i, j] = GenerateSheaf();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Sheaf, FieldController);                        
                        break;
                    case ItemType.LifebuoyRed:
                    case ItemType.LifebuoyBlue:
                        // Red and blue lifebuoys share one prefab; the color is set on it before
                        // Init, and the conch and rock layers apply afterwards as they do for
                        // fish.
                        LifebuoyType type = loadedField.MainField[i, j] == ItemType.LifebuoyRed ? LifebuoyType.Red : LifebuoyType.Blue;
                        mainField[i, j] = GenerateLifebuoy();
                        (mainField[i, j] as Lifebuoy).SetLifebuoyType(type);
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, loadedField.MainField[i, j], FieldController);

                        if (loadedField.Conch[i, j] > 0)
                        {
                            (mainField[i, j] as Lifebuoy).SetConchLevel(loadedField.Conch[i, j]);
                        }
                        if (loadedField.Rocks[i, j])
                        {
                            (mainField[i, j] as Lifebuoy).SetSandState(true, false);
                        }
                        break;
                }

                // The back layer is handled independently of the front layer, so a jar can sit
                // under any front item.
                switch (loadedField.BackField[i, j])
                {
                    case ItemType.Jar:
                        backField[i, j] = GenerateJar();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.Jar, FieldController);
                        (backField[i, j] as Jar).SetLevel(false);
                        break;
                    case ItemType.Jar2:
                        // Jar2 uses the same prefab and is initialized as ItemType.Jar; only
                        // SetLevel(true) tells it apart.
                        backField[i, j] = GenerateJar();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.Jar, FieldController);
                        (backField[i, j] as Jar).SetLevel(true);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Each Generate method instantiates a fresh copy of its prefab and returns the component of
    /// the expected type from the copy's root.
    /// </summary>
    public Hole GenerateHole()
    {
        GameObject prefab = GameObject.Instantiate(HolePrefab);
        return prefab.GetComponent<Hole>();
    }

    public Boot GenerateBoot()
    {
        GameObject prefab = GameObject.Instantiate(BootPrefab);
        return prefab.GetComponent<Boot>();
    }

    public Turtle GenerateTurtle()
    {
        GameObject prefab = GameObject.Instantiate(TurtlePrefab);
        return prefab.GetComponent<Turtle>();
    }

    public Coral GenerateCoral()
    {
        GameObject prefab = GameObject.Instantiate(CoralPrefab);
        return prefab.GetComponent<Coral>();
    }

    public Actinia GenerateActinia()
    {
        GameObject prefab = GameObject.Instantiate(ActiniaPrefab);
        return prefab.GetComponent<Actinia>();
    }

    public Bottle GenerateBottle()
    {
        GameObject prefab = GameObject.Instantiate(BottlePrefab);
        return prefab.GetComponent<Bottle>();
    }

    public Wheel GenerateWheel()
    {
        GameObject prefab = GameObject.Instantiate(WheelPrefab);
        return prefab.GetComponent<Wheel>();
    }

    public FieldAnchor GenerateAnchor()
    {
        GameObject prefab = GameObject.Instantiate(AnchorPrefab);
        return prefab.GetComponent<FieldAnchor>();
    }

    public Jar GenerateJar()
    {
        GameObject prefab = GameObject.Instantiate(JarPrefab);
        return prefab.GetComponent<Jar>();
    }

    public Crab GenerateCrab()
    {
        GameObject prefab = GameObject.Instantiate(CrabPrefab);
        return prefab.GetComponent<Crab>();
    }

    public Octopus GenerateOctopus()
    {
        GameObject prefab = GameObject.Instantiate(OctopusPrefab);
        return prefab.GetComponent<Octopus>();
    }


    public LilyBoss GenerateLilyBoss()
    {
        GameObject prefab = GameObject.Instantiate(LilyBoss);
        return prefab.GetComponent<LilyBoss>();
    }

    public BombToss GenerateBombToss()
    {
        GameObject prefab = GameObject.Instantiate(BossTossPrefab);
        return prefab.GetComponent<BombToss>();
    }

    public Eel GenerateEel()
    {
        GameObject prefab = GameObject.Instantiate(EelPrefab);
        return prefab.GetComponent<Eel>();
    }

    public EelNest GenerateEelNest()
    {
        GameObject prefab = GameObject.Instantiate(EelNestPrefab);
        return prefab.GetComponent<EelNest>();
    }

    public Sheaf GenerateSheaf()
    {
        GameObject prefab = GameObject.Instantiate(SheafPrefab);
        return prefab.GetComponent<Sheaf>();
    }

    public Lifebuoy GenerateLifebuoy()
    {
        GameObject prefab = GameObject.Instantiate(LifebuoyPrefab);
        return prefab.GetComponent<Lifebuoy>();
    }

    /// <summary>
    /// Looks only at the cell itself and up to two cells toward lower indexes on each axis, so a
    /// full scan from (0,0) catches every run of three at its highest-index end. For example, cells
    /// (2,5), (3,5) and (4,5) all red bring horizontal to 3 when (4,5) is checked. The cell always
    /// counts itself at k = 0, and holes and non-fish never match.
    /// </summary>
    private bool CheckFieldGeneration(int i, int j, ItemType type, ItemType[,] arr)
    {
        if (type == ItemType.Hole)
            return false;

        if (!FieldController.IsFish(type))
        {
            return false;
        }

        List<Vector2> vertical = new List<Vector2>();
        List<Vector2> horizontal = new List<Vector2>();

        for (int k = 0; k < 3; k++)
        {
            if (i - k >= 0)
            {
                if (arr[i - k, j] == type)
                {
                    horizontal.Add(new Vector2(j, i - k));
                }
            }

            if (j - k >= 0)
            {
                if (arr[i, j - k] == type)
                {
                    vertical.Add(new Vector2(j - k, i));
                }
            }

            if (vertical.Count == 3 || horizontal.Count == 3)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Collects the fish types of up to four orthogonal neighbours, checking upper indexes only up
    /// to 7. It then returns the first type cast from 1 to 6 that is absent among them and has a
    /// positive chance; if none qualifies, a weighted random color is returned.
    /// </summary>
    ItemType GetTypeOtherThanNeighbours(int i, int j, ItemType type, ItemType[,] arr)
    {
        List<ItemType> presets = new List<ItemType>();

        if (i - 1 >= 0)
        {
            if (FieldController.IsFish(arr[i - 1, j]))
                presets.Add(arr[i - 1, j]);
        }

        if (i + 1 <= 7)
        {
            if (FieldController.IsFish(arr[i + 1, j]))
                presets.Add(arr[i + 1, j]);
        }

        if (j - 1 >= 0)
        {
            if (FieldController.IsFish(arr[i, j - 1]))
                presets.Add(arr[i, j - 1]);
        }

        if (j + 1 <= 7)
        {
            if (FieldController.IsFish(arr[i, j + 1]))
                presets.Add(arr[i, j + 1]);
        }

        // Drawn first as the fallback; the loop below replaces it when a suitable type is found.
        ItemType newItemType = GetRandomizedItem();

        for (int k = 1; k < 7; k++)
        {
            if (!presets.Contains((ItemType)k) && IsCanGenerateItem((ItemType)k))
            {
                newItemType = (ItemType)k;
                break;
            }
        }

        return newItemType;
    }
}

/// <summary>
/// One row of background cell objects, indexed by column and filled in through serialization.
/// </summary>
[System.Serializable]
public class BackgroundCellLine
{
    public GameObject[] Item;
}
