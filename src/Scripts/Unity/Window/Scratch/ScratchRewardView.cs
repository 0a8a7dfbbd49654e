/*
 * Builds and drives the scrollable table of scratch combinations. Init reads the combination list
 * from a text resource, stacks one row view per entry and works out a normalized scroll position
 * for each row. The GetRewardIndex family matches three scratched tiles against the rows, and the
 * frame and auto-scroll methods highlight a row and bring it into view. While an auto-scroll runs,
 * the area's collider is off; Update advances the scroll each frame until it completes and turns
 * the collider back on.
 */
using UnityEngine;
using System;
using JsonObject;

public class ScratchRewardView : MonoBehaviour {

    private const string SCRATCH_INFO_PATH = "scratch_info";
    private const float AUTO_SCROLL_SLOW = 3f;
    private const float AUTO_SCROLL_FAST = 1.5f;

    /// <summary>
    /// Row views in table order; an index into this array is the reward index used across the
    /// window.
    /// </summary>
    private ScratchSingleRewardView[] allRewardViews;

    public GameObject rewardFrame;
    public GameObject singleRewardPrefab;
    public tk2dUIScrollableArea scrollableArea;
    public Action OnScrollCompleted;
    public Transform rewardViewParent;
    public float rewardViewHeight = 100f;
    public float containerOffset = 5f;

    private BoxCollider scrollableAreaCollider;

    /// <summary>
    /// Scroll position for each row as a fraction, from 0 for the first rows to 1 for the last.
    /// </summary>
    private float[] areaValues;
    /// <summary>
    /// Update advances only the scroll held here, so starting another one abandons any unfinished
    /// one.
    /// </summary>
    private AutoScroll autoScroll;

	void Awake () {
        scrollableAreaCollider = scrollableArea.GetComponent<BoxCollider>();
    }

    public void Init() {
        // Expects a text asset named scratch_info holding a "ScratchInfo" array. Each element
        // becomes one combination, in file order.
        var scratchInfoText = Resources.Load<TextAsset>(SCRATCH_INFO_PATH).text;
        var json = new JSON(scratchInfoText);
        var infoList = json.ToArray<JSON>("ScratchInfo");
        var combinationData = new ScratchCombinationData[infoList.Length];
        for (int i = 0; i < infoList.Length; ++i) {
            combinationData[i] = new ScratchCombinationData();
            combinationData[i].ReadFromJson(infoList[i]);
        }

        // create reward info views
        var position = new Vector3(0f, -rewardViewHeight * 0.5f - containerOffset, 0f);
        allRewardViews = new ScratchSingleRewardView[combinationData.Length];
        for (int i = 0; i < combinationData.Length; ++i) {
            var rewardView = GameObject.Instantiate(singleRewardPrefab);
            rewardView.transform.SetParent(rewardViewParent, false);
            rewardView.transform.localPosition = position;
            position.y -= rewardViewHeight;

            var rewardViewComponent = rewardView.GetComponent<ScratchSingleRewardView>();
            rewardViewComponent.SetCombinationData(combinationData[i]);
            allRewardViews[i] = rewardViewComponent;
        }

        var scrollRectComponent = GetComponent<tk2dUIScrollableArea>();
        // Content is every row plus the offset above and below, e.g. 10 rows give 10 × 100 + 2 × 5
        // = 1010.
        scrollRectComponent.ContentLength = combinationData.Length * rewardViewHeight + containerOffset * 2;

        var maxAreaValue = scrollableArea.ContentLength - scrollableArea.VisibleAreaLength;
        var offset = scrollableArea.VisibleAreaLength * 0.5f;

        // Each value centres its row in the visible area, clamped to the scrollable range and
        // divided by it. With 1010 content and 300 visible, the range is 710 and half the view is
        // 150. Row 0 at 55 gives max(55 − 150, 0) = 0, row 5 at 555 gives 405 / 710 ≈ 0.57, and
        // row 9 at 955 clamps to 710 and gives 1.
        areaValues = new float[combinationData.Length];
        for (int i = 0; i < areaValues.Length; ++i) {
            var positionY = -allRewardViews[i].transform.localPosition.y;
            var value = positionY - offset;
            value = Mathf.Clamp(value, 0f, maxAreaValue);
            areaValues[i] = value / maxAreaValue;
        }
    }

    /// <summary>
    /// destinationIndex must be a valid row. With fireEvent false, completion only resets the
    /// scroll and does not raise OnScrollCompleted.
    /// </summary>
    public void StartAutoScroll(int destinationIndex, bool isFast = true, bool fireEvent = true) {
        this.SetCustomScrollActive(false);

        autoScroll = new AutoScroll(scrollableArea, isFast ? AUTO_SCROLL_FAST : AUTO_SCROLL_SLOW, areaValues[destinationIndex]);
        if (fireEvent) {
            this.autoScroll.OnScrollCompleted += FireOnScrollCompleted;
        }
        // Resetting on completion drops the finished scroll and turns manual scrolling back on.
        autoScroll.OnScrollCompleted += ResetAutoScroll;
    }

    /// <summary>
    /// Also cancels a running scroll: it detaches both handlers if a scroll exists and always turns
    /// manual scrolling back on.
    /// </summary>
    public void ResetAutoScroll() {
        if (autoScroll != null) {
            autoScroll.OnScrollCompleted -= ResetAutoScroll;
            autoScroll.OnScrollCompleted -= FireOnScrollCompleted;
        }

        autoScroll = null;
        SetCustomScrollActive(true);
    }

    public void FireOnScrollCompleted() {
        if (OnScrollCompleted != null) {
            OnScrollCompleted();
        }
    }

    /// <summary>
    /// Frames the row and scrolls to it fast with the completion event on, leaving manual scrolling
    /// off.
    /// </summary>
    public void SetCurrentRewardView(int index) {
        this.TurnOnRewardFrame(index);
        this.StartAutoScroll(index);

        this.SetCustomScrollActive(false);
    }

    public float GetScrollAreaValue(int destinationIndex) {
        return areaValues[destinationIndex];
    }

    /// <summary>
    /// Counts each tile type by its enum number, so the enum values must work as indexes from 0.
    /// With three tiles only one type can reach 2 or 3, so the loop order does not change the
    /// result. Palm, Ship, Palm has Palm at 2 and goes to the pair lookup; three different types
    /// fall through to GetRewardIndexForDifferentTiles.
    /// </summary>
    public int GetRewardIndex(ScratchTileType[] tileTypes) {
        // calculate how much specific tile was scratched
        var tilesCount = new int[Enum.GetValues(typeof(ScratchTileType)).Length];
        foreach (var tileType in tileTypes) {
            tilesCount[(int)tileType]++;
        }

        // get rewards only with same tiles
        for (int i = 0; i < tilesCount.Length; ++i) {
            if (tilesCount[i] == 3) {
                return GetRewardIndexFor3SameTiles((ScratchTileType)i);
            }

            if (tilesCount[i] == 2) {
                return GetRewardIndexFor2SameTiles((ScratchTileType)i);
            }
        }

        return GetRewardIndexForDifferentTiles();
    }

    public ScratchRewardInfo[] GetRewardInfo(ScratchTileType[] tileTypes) {
        int index = GetRewardIndex(tileTypes);
        return allRewardViews[index].combinationData.reward;
    }

    public ScratchRewardInfo[] GetRewardInfo(int index) {
        return allRewardViews[index].combinationData.reward;
    }

    /// <summary>
    /// Returns the first row whose pattern holds exactly three of tileType, or -1 when no row does.
    /// </summary>
    private int GetRewardIndexFor3SameTiles(ScratchTileType tileType) {
        for (int i = 0; i < allRewardViews.Length; ++i) {
            var data = allRewardViews[i].combinationData;
            var amount = 0;
            for (int j = 0; j < data.tiles.Length; ++j) {
                if (data.tiles[j] == tileType) {
                    amount++;
                }
            }

            if (amount == 3) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the first row with exactly two of tileType, whatever its third tile is; with no such
    /// row it returns row 0.
    /// </summary>
    private int GetRewardIndexFor2SameTiles(ScratchTileType tileType) {
        for (int i = 0; i < allRewardViews.Length; ++i) {
            var data = allRewardViews[i].combinationData;
            var amount = 0;
            for (int j = 0; j < data.tiles.Length; ++j) {
                if (data.tiles[j] == tileType) {
                    amount++;
                }
            }

            if (amount == 2) {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the first row in which no tile type appears twice, such as Palm, Ship, Lighthouse,
    /// or -1 when every row repeats a type. A row with two Any tiles counts as a repeat.
    /// </summary>
    private int GetRewardIndexForDifferentTiles() {
        for (int i = 0; i < allRewardViews.Length; ++i) {
            var data = allRewardViews[i].combinationData;
            var amount = new int[Enum.GetValues(typeof(ScratchTileType)).Length];
            var hasCorrect = true;
            for (int j = 0; j < data.tiles.Length; ++j) {
                amount[(int)data.tiles[j]]++;
                if (amount[(int)data.tiles[j]] > 1) {
                    hasCorrect = false;
                    break;
                }
            }

            if (hasCorrect) {
                return i;
            }
        }

        return -1;
    }

    public void TurnOffRewardFrame() {
        rewardFrame.SetActive(false);
    }

    /// <summary>
    /// Moves the single frame object under the chosen row and places it at the row's centre with a
    /// fixed z offset. It then shows the frame and fires the blink trigger on its Animator.
    /// </summary>
    public void TurnOnRewardFrame(int index) {
        rewardFrame.transform.SetParent(allRewardViews[index].transform, false);
        rewardFrame.transform.localPosition = new Vector3(0f, 0f, -4f);
        rewardFrame.SetActive(true);
        rewardFrame.GetComponent<Animator>().SetTrigger("blink");
    }

    /// <summary>
    /// Manual scrolling is switched by enabling or disabling the scroll area's collider.
    /// </summary>
    public void SetCustomScrollActive(bool isActive) {
        scrollableAreaCollider.enabled = isActive;
    }

    private void ScrollAnimationCompleted() {
        SetCustomScrollActive(true);
    }

	// Update is called once per frame
	void Update () {
        // Advances the active auto-scroll by the frame time.
        if (autoScroll != null) {
            autoScroll.Update(Time.deltaTime);
        }
    }
}
