/*
 * Lets the player pick friends from a grid and send them an app request tied to a reason: lives,
 * moves or time. Init builds one toggle node per friend and sets the header text, and a master
 * checkbox and the nodes keep each other in step. The send button passes the chosen ids to the
 * social worker, which answers through OnFriendsRequestFinished. On success the window grants the
 * matching reward, then it logs analytics and closes with true when the share indication calls
 * OnShareEnds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;

public class RequestWindow : BaseWindow, IShareReciever
{
    [SerializeField]
    private GameObject nodePrefab;
    [SerializeField]
    private Transform contentParent;
    [SerializeField]
    private tk2dUIScrollableArea scrollableArea;

    /// <summary>
    /// Holds one node per friend passed to Init, in the same order.
    /// </summary>
    private FriendRequestNode[] _nodes;

    [SerializeField]
    private tk2dUIItem mainButton;
    [SerializeField]
    private tk2dUIToggleButton mainCheckbox;
    [SerializeField]
    private tk2dUIItem closeButton;

    /// <summary>
    /// Receives true when the flow ended through the share indication, and false on close or on an
    /// empty selection.
    /// </summary>
    private System.Action<bool> _callback;

    private SocialWorker _socialWorker;

    [SerializeField]
    private ShareIndication shareIndication;

    private InviteData _inviteData;

    private RequestWindowReason _reason;

    [SerializeField]
    private GUILocalizedText headerText;

    /// <summary>
    /// The offset places the first node, verticalDelta steps down within a column of three, and
    /// horizontalDelta steps to the next column.
    /// </summary>
    [SerializeField]
    private Vector3 offest = new Vector3(-200, 60, 0);
    [SerializeField]
    private Vector3 verticalDelta = new Vector3(0, -42, 0);
    [SerializeField]
    private Vector3 horizontalDelta = new Vector3(200, 0, 0);

    public void Init(List<SocialProfile> appFriends, System.Action<bool> callback, RequestWindowReason reason)
    {
        _nodes = new FriendRequestNode[appFriends.Count];
        for (int i = 0; i < _nodes.Length; i++)
        {
            _nodes[i] = GenerateNode(i, appFriends[i]);
            _nodes[i].OnTogglePressed += this.Node_OnTogglePressed;
        }

        _callback = callback;

        shareIndication.Init(this);
        _reason = reason;

        // A reason outside these three leaves the header element unchanged.
        switch (reason)
        {
            case RequestWindowReason.Lives:
                headerText.Element = LangElement.RequestWindowHeader;
                break;
            case RequestWindowReason.Moves:
                headerText.Element = LangElement.RequestWindowHeaderMoves;
                break;
            case RequestWindowReason.Time:
                headerText.Element = LangElement.RequestWindowHeaderTime;
                break;
        }

        headerText.UpdateText();
    }

    private void FindSocialWorker()
    {
        // The worker is fetched on the first enable and reused afterwards.
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private FriendRequestNode GenerateNode(int index, SocialProfile profile)
    {
        var instance = GameObject.Instantiate(nodePrefab);
        var transform = instance.GetComponent<Transform>();
        transform.parent = contentParent;
        transform.localPosition = this.offest;
        // Nodes fill columns of three. Index 4 gives x = 1 and y = 1, so with the defaults its
        // position is the offset plus one vertical and one horizontal step, (0, 18, 0).
        int x = index % 3;
        int y = index / 3;
        transform.localPosition += verticalDelta * x + horizontalDelta * y;
        // This is set for every node, so the last node's column decides the content length: seven
        // friends end in column 2, giving 400.
        scrollableArea.ContentLength = horizontalDelta.x * y;
        var script = instance.GetComponent<FriendRequestNode>();
        script.Init(profile);
        return script;
    }

    void OnEnable()
    {
        FindSocialWorker();
        mainCheckbox.uiItem.OnClickUIItem += this.mainCheckbox_OnButtonPressed;
        mainButton.OnClickUIItem += this.mainButton_OnClickUIItem;
        _socialWorker.OnFriendsRequestFinished += this._socialWorker_OnFriendsRequestFinished;
        closeButton.OnClickUIItem += this.closeButton_OnClickUIItem;

        // Nodes exist only after Init, so an enable before Init skips them.
        if (_nodes != null)
        {
            foreach (var r in _nodes)
            {
                r.OnTogglePressed += this.Node_OnTogglePressed;
            }
        }
    }

    void OnDisable()
    {
        mainCheckbox.uiItem.OnClickUIItem -= this.mainCheckbox_OnButtonPressed;
        mainButton.OnClickUIItem -= this.mainButton_OnClickUIItem;
        _socialWorker.OnFriendsRequestFinished -= this._socialWorker_OnFriendsRequestFinished;
        closeButton.OnClickUIItem -= this.closeButton_OnClickUIItem;

        if (_nodes != null)
        {
            foreach (var r in _nodes)
            {
                r.OnTogglePressed -= this.Node_OnTogglePressed;
            }
        }
    }

    private void Node_OnTogglePressed(FriendRequestNode obj, bool isOn)
    {
        // Unchecking any node clears the master checkbox at once. Checking one sets it only if
        // every node is now selected.
        bool isAllSelected = true;
        if (isOn == false)
        {
            isAllSelected = false;
        }
        else
        {
            foreach (var node in _nodes)
            {
                if (!node.Selected)
                {
                    isAllSelected = false;
                }
            }
        }

        mainCheckbox.IsOn = isAllSelected;
    }

    private void _socialWorker_OnFriendsRequestFinished(bool requestSuccess, InviteData data)
    {
        // The reference comparison ensures that only the request this window sent is handled.
        if (_inviteData == data)
        {
            shareIndication.OnShareFinished(requestSuccess);

            if (requestSuccess)
            {
                if (_reason == RequestWindowReason.Lives)
                {
                    FreeLivesController.Instance.LiveRequested();
                    // The free-life flag is set only while the game scene is active, but the extra
                    // life is granted in any scene.
                    if (SceneManager.GetActiveScene().name == "game")
                    {
                        FreeLivesController.Instance.IsFreeLivesUsedInThisGame = true;
                    }
                    LivesController.Instance.IncreaseLives(1);
                }
                else
                {
                    // Any reason other than lives, time included, marks free moves as used.
                    FreeMovesController.Instance.IsFreeMovesUsedInThisGame = true;
                }
            }

            // Analytics are sent whether or not the request succeeded, with the number of invited
            // ids.
            this.SendAnalytics(_inviteData.UserIds.Length);
        }
    }

    private void mainCheckbox_OnButtonPressed(tk2dUIItem obj)
    {
        foreach (var r in _nodes)
        {
            r.Selected = mainCheckbox.IsOn;
        }
    }

    private void mainButton_OnClickUIItem(tk2dUIItem obj)
    {
        var ids = new List<string>();

        foreach (var r in _nodes)
        {
            if (r.Selected == true)
            {
                ids.Add(r.CurrentProfile.Uid);
            }
        }

        // An empty selection closes the window with false instead of sending a request.
        if (ids.Count > 0)
        {
            Debug.Log("request, friends count: " + ids.Count);

            var message = LangManager.GetText(LangElement.AppRequestText1);
            _inviteData = new InviteData(message, "https://apps.facebook.com/YOUR_APP_NAMESPACE/");
            // The invite data is kept so the finished callback can recognise this window's own
            // request.
            _inviteData.UserIds = ids.ToArray();
            _socialWorker.Request(_inviteData);
            shareIndication.StartShare();
        }
        else
        {
            CloseWindow(false);
        }
    }

    private IEnumerator EmulateRequest(InviteData data, bool result)
    {
        yield return new WaitForSeconds(3f);
        _socialWorker_OnFriendsRequestFinished(result, data);
    }

    private void closeButton_OnClickUIItem(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    private void CloseWindow(bool result)
    {
        // The window is closed before the callback runs.
        OnWindowClose();

        if (_callback != null)
        {
            _callback(result);
        }
    }

    public void OnShareEnds()
    {
        CloseWindow(true);
    }

    public void SendAnalytics(int count)
    {
        var analytics = AppController.GetInstance().AnalyticsSender;

        var evt = new AnalyticsEvent();
        evt.event_name = "friend gift";
        evt.event_id = "9.14";
        evt.event_category = "notification";

        switch (_reason)
        {
            case RequestWindowReason.Moves:
                evt.event_label = "moves";
                break;
            case RequestWindowReason.Lives:
                evt.event_label = "lives";
                break;
            case RequestWindowReason.Time:
                evt.event_label = "time";
                break;
        }

        // Each send takes the current viral id and then advances it, so consecutive events carry
        // increasing ids.
        evt.event_count = analytics.GetViralId();
        analytics.IncreaseViralId();

        evt.value3 = count;
        evt.screen = "friend list";

        analytics.SendEvent(evt);
    }
}
