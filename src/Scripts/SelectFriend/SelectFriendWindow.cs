/*
 * Friend selection window for sending invitations or requests through SocialWorker. Init picks the
 * checkbox area or the per-row button area by network type, sets texts from the mode, builds the
 * person list once and shows it filtered by the search text. A send starts from the main button
 * for every selected person, or from a row button for a single person. StartViral builds an
 * InviteData, and OnViralFinished only handles a reply carrying that same object. Handlers are
 * attached in OnEnable and detached in OnDisable, closing fires OnSelectWindowFinished with the
 * collected result, and a test mode replaces the network, profiles and reply with preset values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelectFriend;
using UnityEngine;

public class SelectFriendWindow : WindowWithClose, ITestWindow 
{
    
    [SerializeField]
    private tk2dUIItem _mainButton;
    [SerializeField]
    private tk2dUIItem _checkboxButton;
    [SerializeField]
    private ScrollableArea _singleArea;
    [SerializeField]
    private ScrollableArea _doubleArea;
    /// <summary>
    /// Area chosen in Init. RefreshWithSearch fills only this one.
    /// </summary>
    private ScrollableArea _currentArea;

    private SocialWorker _socialWorker;

    [SerializeField]
    private GameObject _inviteBlock;
    [SerializeField]
    private RequestBlock _requestBlock;
    [SerializeField]
    private TextMeshController _header;

    /// <summary>
    /// Built from profiles on the first RefreshArea and then kept, so selection and ViralMode
    /// changes survive later refreshes and searches.
    /// </summary>
    private List<PersonDisplayData> _allPersons;

    /// <summary>
    /// Null until the text input changes. A null or empty pattern shows every person.
    /// </summary>
    private string _searchPattern;

    [SerializeField]
    private tk2dUITextInputCustom _textInput;

    [SerializeField]
    private TextMeshController _actionButtonText;
    [SerializeField]
    private BaseAsyncIndication _mainButtonAsyncIndication;

    /// <summary>
    /// Set by Init. Nearly every handler reads it, so Init has to run before clicks or replies
    /// arrive.
    /// </summary>
    private SelectFriendData _data;
    // стартовали рассылка или запрос
    private InviteData _inviteData;
    // данные, по которым кликали на кнопку элемента
    private PersonDisplayData _prevData;
    // аналитика
    private SelectFriendWindowAnalytics _analytics;
    // итог выполнения приглашения или запроса
    private SelectFriendWindowResult _result;
    // предыдущее отображение для сравнения
    private string _prevPattern;

    // режим тестирования окна
    private bool _testMode;
    // тестовое соц-сеть
    private SocialNetworkType _testType;
    // успешный ли тест?
    private bool _testSuccessViral;

    /// <summary>
    /// Происходит при закрытии окна выбора друзей для запроса и приглашения.
    /// </summary>
    public event Action<SelectFriendWindowResult> OnSelectWindowFinished;

    /// <summary>
    /// Fills text input.
    /// </summary>
    private void Start()
    {
        _textInput.emptyDisplayText = LangManager.GetText(LangElement.SelectFriendWindowInput);
        _textInput.emptyDisplayLabel.ChangeFont(LangManager.GetCurrentFont());
        _textInput.emptyDisplayLabel.Text = _textInput.emptyDisplayText;
        _textInput.emptyDisplayLabel.Commit();
    }

    /// <summary>
    /// Init the specified data.
    /// </summary>
    /// <param name="data">Data.</param>
    public void Init(SelectFriendData data)
    {
        this.FindSocialWorker();

        _data = data;

        // The Facebook type uses the checkbox area and the VK type uses the button area. Any other
        // type leaves _currentArea as it was, which is null on the first Init.
        switch (this.GetNetworkType())
        {
            case SocialNetworkType.Facebook:
                _currentArea = _doubleArea;
                break;
            case SocialNetworkType.VK:
                _currentArea = _singleArea;
                break;
        }

        // When _currentArea is one of the two areas, exactly one of them ends up active.
        _singleArea.gameObject.SetActive(_currentArea == _singleArea);
        _doubleArea.gameObject.SetActive(_currentArea == _doubleArea);

        bool invite = _data.Mode == WindowMode.Invite;

        _inviteBlock.SetActive(invite);
        _requestBlock.gameObject.SetActive(!invite);

        if (!invite)
        {
            _requestBlock.Refresh(_data.Mode);
            _header.Text = LangManager.GetText(LangElement.AskFriends);
            _actionButtonText.Text = LangManager.GetText(LangElement.RequestWindowButton);
        }
        else
        {
            _header.Text = LangManager.GetText(LangElement.MapInviteButton);
            _actionButtonText.Text = LangManager.GetText(LangElement.ButtonLabelInvite);
        }

        _actionButtonText.Commit();
        _header.Commit();

        this.RefreshArea(invite);

        _analytics = new SelectFriendWindowAnalytics();
        _analytics.SendShowData(data);

        // A fresh result per Init. Success stays false and Selected stays empty until a matching
        // reply arrives.
        _result = new SelectFriendWindowResult();
    }

    private SocialNetworkType GetNetworkType()
    {
        return _testMode ? _testType : _socialWorker.GetCurrentType();
    }

    private void RefreshArea(bool invite)
    {
        List<SocialProfile> profiles = null;
        
        if (_testMode)
        {
            // Test mode always shows 20 generated profiles, whatever the mode.
            profiles = TestProfilesGenerator.GetSocialProfiles(20);
        }
        else if (invite)
        {
            profiles = _socialWorker.Get50InvitableFriends();
        }
        else
        {
            profiles = _socialWorker.Get50AppFriends();
        }

        // Later calls fetch profiles but do not use them; the existing list is shown again with
        // its current states.
        if (_allPersons == null)
        {
            _allPersons = new List<PersonDisplayData>();
            for (int i = 0; i < profiles.Count; i++)
            {
                _allPersons.Add(new PersonDisplayData(profiles[i]) { Invite = invite });
            }
        }

        // Forced because the pattern may be unchanged while person states have changed.
        this.RefreshWithSearch(true);
    }

    private void RefreshWithSearch(bool forceRefresh = false)
    {
        // Without force, the list is only rebuilt when the text really changed. For example,
        // typing "a" then "an" rebuilds twice, and an event repeating "an" does nothing.
        if (_searchPattern != _prevPattern || forceRefresh)
        {
            List<PersonDisplayData> finded  = new List<PersonDisplayData>();

            int totalCount = _allPersons.Count;

            if (string.IsNullOrEmpty(_searchPattern))
            {
                _currentArea.InitPanel(_allPersons);
            }
            else
            {
                for (int i = 0; i < totalCount; i++)
                {
                    // Case-insensitive substring match on the name, so "nn" matches "Anna".
                    var pass = _allPersons[i].Name.IndexOf(_searchPattern, StringComparison.OrdinalIgnoreCase) >= 0;

                    if (pass)
                    {
                        finded.Add(_allPersons[i]);
                    }
                }
                _currentArea.InitPanel(finded);
            }
            _prevPattern = _searchPattern;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        this.FindSocialWorker();
        
        _mainButton.OnClickUIItem += OnMainButtonPressed;
        _checkboxButton.OnClickUIItem += this.OnCheckboxButtonPresssed;

        _textInput.OnTextChange += this._textInput_OnTextChange;

        _doubleArea.OnItemEvent += OnSelectItemChange;
        _singleArea.OnItemEvent += OnItemButtonPressed;

        // One handler serves both replies. OnViralFinished tells them apart by comparing the
        // InviteData.
        _socialWorker.OnFriendsRequestFinished += OnViralFinished;
        _socialWorker.OnInviteFinished += OnViralFinished;

        _mainButtonAsyncIndication.OnAnimationFinished += OnAnimationFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        _mainButton.OnClickUIItem -= OnMainButtonPressed;
        _checkboxButton.OnClickUIItem -= this.OnCheckboxButtonPresssed;

        _textInput.OnTextChange -= this._textInput_OnTextChange;

        _doubleArea.OnItemEvent -= OnSelectItemChange;
        _singleArea.OnItemEvent -= OnItemButtonPressed;

        _socialWorker.OnFriendsRequestFinished -= this.OnViralFinished;
        _socialWorker.OnInviteFinished -= this.OnViralFinished;

        _mainButtonAsyncIndication.OnAnimationFinished -= this.OnAnimationFinished;
    }

    private void OnAnimationFinished(bool result)
    {
        // The result argument is ignored. Request modes close once the main-button animation ends,
        // while invite mode stays open.
        if (_data.Mode != WindowMode.Invite)
        {
            this.CloseSelectWindow();
        }
    }

    private void OnViralFinished(bool success, InviteData data)
    {
        // Only the reply for the InviteData from the latest StartViral is handled, so replies to
        // earlier sends are ignored.
        if (_inviteData != null && data == _inviteData)
        {
            _result.Success = success;
            _result.Selected = new List<string>(data.UserIds);
            // A running indication means the send came from the main button. Otherwise it came
            // from a row button, which _prevData records.
            if (_mainButtonAsyncIndication.IsInProgressNow())
            {
                _mainButtonAsyncIndication.ReportOperationEnd(success);
                if (_data.Mode != WindowMode.Invite)
                {
                    _analytics.SendRequestAnalytics(data.UserIds.Length, _data.Mode);
                }
                else
                {
                    _analytics.SendInviteAnalytics(_socialWorker, _data);
                }

                _result.Success = success;
                _result.Selected = new List<string>(data.UserIds);

                if (success)
                {
                    // On success, only the Offer source on the Facebook type closes right away.
                    // Other cases close through OnAnimationFinished or by the user.
                    if (_data.Source == SelectFriendSource.Offer && GetNetworkType() == SocialNetworkType.Facebook)
                    {
                        this.CloseSelectWindow();
                    }
                }
            }
            else if (_prevData != null)
            {
                // Marks the clicked person so its row shows the success or failure sprite.
                // WaitIndication clears it two seconds later.
                _prevData.Mode = success ? ViralMode.Success : ViralMode.Failed;

                this.RefreshArea(_data.Mode == WindowMode.Invite);
                
                StartCoroutine(this.WaitIndication());
            }
        }
    }

    private IEnumerator WaitIndication()
    {
        yield return new WaitForSeconds(2f);

        // Clears every person, including those hidden by the search, so all rows return to idle
        // buttons.
        for (int i = 0; i < _allPersons.Count; i++)
        {
            _allPersons[i].Mode = ViralMode.None;
            _allPersons[i].Selected = false;
        }

        bool invite = _data.Mode == WindowMode.Invite;
        this.RefreshArea(invite);
        if (!invite)
        {
            this.CloseSelectWindow();
        }
    }

    private void OnSelectItemChange(PersonDisplayData data)
    {
        // Keeps the select-all toggle in step with the rows. Unchecking anyone turns it off, and
        // checking someone turns it on only if every person in _allPersons, not just the shown
        // ones, is selected.
        var toggle = _checkboxButton.GetComponent<tk2dUIToggleControl>();

        if (!data.Selected)
        {
            toggle.IsOn = false;
        }
        else
        {
            bool isAllSelected = true;

            for (int i = 0; i < _allPersons.Count; i++)
            {
                if (!_allPersons[i].Selected)
                {
                    isAllSelected = false;
                    break;
                }
            }

            toggle.IsOn = isAllSelected;
        }
    }

    private void OnItemButtonPressed(PersonDisplayData obj)
    {
        obj.Mode = ViralMode.Progress;

        // Every row enters Progress so all buttons hide. Only the clicked person stays Selected,
        // so only its row shows progress and StartViral sends just that id.
        for (int i = 0; i < _allPersons.Count; i++)
        {
            _allPersons[i].Mode = ViralMode.Progress;
            _allPersons[i].Selected = obj == _allPersons[i];
        }

        _prevData = obj;
        this.RefreshArea(_data.Mode == WindowMode.Invite);
        this.StartViral(new List<PersonDisplayData>() { obj });
    }

    private void _textInput_OnTextChange(tk2dUITextInputCustom obj)
    {
        _searchPattern = obj.Text;
        this.RefreshWithSearch();
    }

    private void OnCheckboxButtonPresssed(tk2dUIItem obj)
    {
        var toggle = obj.GetComponent<tk2dUIToggleControl>();

        // Applies to every person, including those filtered out by the search, then forces a
        // redraw.
        for (int i = 0; i < _allPersons.Count; i++)
        {
            _allPersons[i].Selected = toggle.IsOn;
        }

        this.RefreshWithSearch(true);
    }

    private void OnMainButtonPressed(tk2dUIItem obj)
    {
        // Started before sending so that OnViralFinished sees IsInProgressNow and takes the
        // main-button path.
        _mainButtonAsyncIndication.ReportOperationStart();
        this.StartViral(_allPersons);
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    public void StartViral(List<PersonDisplayData> data)
    {
        // Only selected people are sent. For example, three entries with one selected give one id,
        // and none selected gives an empty id array.
        List<string> current = new List<string>(data.Count);
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].Selected)
            {
                current.Add(data[i].Id);
            }
        }

        string message = string.Empty;
        // A custom message takes priority. Otherwise the text depends on the mode, and an unlisted
        // mode sends an empty message.
        if (string.IsNullOrEmpty(_data.Message))
        {
            switch (_data.Mode)
            {
                case WindowMode.Invite:
                    message = LangManager.GetText(LangElement.FriendInviteNotification);
                    break;
                case WindowMode.Lives:
                    message = LangManager.GetText(LangElement.AppRequestPearl);
                    break;
                case WindowMode.Moves:
                    message = LangManager.GetText(LangElement.AppRequestMoves);
                    break;
                case WindowMode.Time:
                    message = LangManager.GetText(LangElement.AppRequestTime);
                    break;
                default:
                    break;
            }
        }
        else
        {
            message = _data.Message;
        }

        // Stored before sending so that the reply can be matched to it in OnViralFinished.
        _inviteData = new InviteData(message, string.Empty);
        _inviteData.UserIds = current.ToArray();
        InviteDataController.AddDefaultLinks(_inviteData.LinkSet);

        if (!_testMode)
        {
            this.InviteOrRequest();
        }
        else
        {
            StartCoroutine(this.TestViral());
        }
    }

    private void InviteOrRequest()
    {
        if (_data.Mode == WindowMode.Invite)
        {
            _socialWorker.Invite(_inviteData);
        }
        else
        {
            _socialWorker.Request(_inviteData);
        }
    }

    protected override void CloseWithEvent()
    {
        base.CloseWithEvent();

        this.FireOnSelectFriendWindowFinished();
    }

    private void FireOnSelectFriendWindowFinished()
    {
        if (this.OnSelectWindowFinished != null)
        {
            this.OnSelectWindowFinished(_result);
        }
    }

    private void CloseSelectWindow()
    {
        // Calls the base close directly and fires the event itself, which has the same effect as
        // the CloseWithEvent override.
        base.CloseWithEvent();

        this.FireOnSelectFriendWindowFinished();
    }

    /// <summary>
    /// Prepare test mode.
    /// </summary>
    public void PrepareTest(params object[] data)
    {
        _testMode = true;
        // Expects data[0] to be a boxed int and data[1] a boxed bool. A missing element or another
        // type throws.
        _testType = (SocialNetworkType)(int)data[0];
        _testSuccessViral = (bool)data[1];
    }

    private IEnumerator TestViral()
    {
        // Simulates a two-second network delay, then replies with the preset outcome and the same
        // InviteData so the reply passes the match.
        yield return new WaitForSeconds(2f);
        this.OnViralFinished(_testSuccessViral, _inviteData);
    }
}

public class SelectFriendWindowResult
{
    public bool Success;
    public List<string> Selected;

    /// <summary>
    /// Selected starts as an empty list, so listeners never see null.
    /// </summary>
    public SelectFriendWindowResult()
    {
        this.Selected = new List<string>();
    }
}

/// <summary>
/// Builds and sends analytics events for the window. The request and invite events use the sender's
/// current viral id as event_count and then increment it.
/// </summary>
public class SelectFriendWindowAnalytics
{
    private AnalyticsSender _sender;

    public SelectFriendWindowAnalytics()
    {
        _sender = AppController.GetInstance().AnalyticsSender;
    }

    /// <summary>
    /// The request analytics.
    /// </summary>
    /// <param name="count">
    /// Count of friends sended a request.
    /// </param>
    /// <param name="reason">
    /// Reason of request.
    /// </param>
    public void SendRequestAnalytics(int count, WindowMode reason)
    {
        AnalyticsSender sender = AppController.GetInstance().AnalyticsSender;
        AnalyticsEvent e = new AnalyticsEvent();

        e.event_name = "friend gift";
        e.event_id = "9.14";
        e.event_category = "notification";

        // Invite and any unlisted mode leave event_label unset.
        switch (reason)
        {
            case WindowMode.Moves:
                e.event_label = "moves";
                break;
            case WindowMode.Lives:
                e.event_label = "lives";
                break;
            case WindowMode.Time:
                e.event_label = "time";
                break;
            case WindowMode.Invite:
            default:
                break;
        }

        e.event_count = sender.GetViralId();
        sender.IncreaseViralId();

        e.value3 = count;
        e.screen = "friend list";

        sender.SendEvent(e);
    }

    public void SendShowData(SelectFriendData data)
    {
        // Only invite mode sends a screen-view event.
        if (data.Mode == WindowMode.Invite)
        {
            AnalyticsSender sender = AppController.GetAnalyticsSender();
            AnalyticsEvent e = new AnalyticsEvent();

            e.event_id = "8.1";
            e.event_name = "invite";
            e.event_category = "screen view";
            e.event_label = this.GetSourceString(data.Source);
            e.screen = "invite friends";

            sender.SendEvent(e);
        }
    }

    public void SendInviteAnalytics(SocialWorker socialWorker, SelectFriendData data)
    {
        // The Quest source sends its own event, the Offer source sends nothing, and every other
        // source sends the invite event.
        if (data.Source == SelectFriendSource.Quest)
        {
            SendInviteDataFromViralQuests(data);
        }
        else if (data.Source != SelectFriendSource.Offer)
        {
            AppController app = AppController.GetInstance();
            AnalyticsEvent e = new AnalyticsEvent();
            e.event_name = "invite";
            e.event_category = "invitation";
            e.screen = "friend list";
            e.event_label = this.GetSourceString(data.Source);
            e.event_id = "8.3";
            e.event_count = app.AnalyticsSender.GetViralId();
            e.value3 = 1;
            app.AnalyticsSender.IncreaseViralId();
            app.AnalyticsSender.SendEvent(e);
        }
    }

    private void SendInviteDataFromViralQuests(SelectFriendData data)
    {
        AppController app = AppController.GetInstance();
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_name = "app task";
        e.event_category = "invitation";
        e.screen = "app task";
        e.event_id = "10.5";
        e.event_count = app.AnalyticsSender.GetViralId();
        e.value3 = 1;

        if (data.AnalyticsData != null)
        {
            // When set, AnalyticsData has to be a boxed int, or the cast throws.
            e.event_value = (int)data.AnalyticsData;
        }

        e.value5 = 3; //quest
        app.AnalyticsSender.IncreaseViralId();
        app.AnalyticsSender.SendEvent(e);
    }

    /// <summary>
    /// Sources not listed here, such as Quest and Offer, give an empty string.
    /// </summary>
    public string GetSourceString(SelectFriendSource source)
    {
        switch (source)
        {
            case SelectFriendSource.FriendPanel:
                return "friends panel";
            case SelectFriendSource.MapButton:
                return "voluntary invite from add friend click";
            case SelectFriendSource.StartLevelWindowBig:
                return "start game button B";
            case SelectFriendSource.StartLevelWindowSmall:
                return "start game button S";
            case SelectFriendSource.WinLevelWindowBig:
                return "win game button B";
            case SelectFriendSource.WinLevelWindowSmall:
                return "win game button S";
            default:
                return string.Empty;
        }
    }
}
