/*
 * A language picker window. Each button is given a language by position, in LangType declaration
 * order. A click changes the language to that button's language, reports the change to
 * AppController, and refreshes the buttons. Click handlers are attached on enable and removed on
 * disable.
 */
using System;
using UnityEngine;

public class LanguageWindow : WindowWithClose
{
    [SerializeField]
    private LanguageButton[] _buttons;

    private void Start()
    {
        RefreshButtons();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Buttons that have no tk2dUIItem are skipped, so they never trigger a language change.
        foreach (var button in _buttons)
        {
            var item = button.GetComponent<tk2dUIItem>();
            if (item != null)
            {
                item.OnClickUIItem += OnLanguageButtonPressed;
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        foreach (var button in _buttons)
        {
            var item = button.GetComponent<tk2dUIItem>();
            if (item != null)
            {
                item.OnClickUIItem -= OnLanguageButtonPressed;
            }
        }
    }

    private void OnLanguageButtonPressed(tk2dUIItem item)
    {
        // The handler reads the language from the clicked button itself, so one handler serves
        // every button.
        var button = item.GetComponent<LanguageButton>();
        LangManager.ChangeLanguage(button.GetCurrentLang());
        AppController.GetInstance().ReportLocalizationChange();
        RefreshButtons();
    }

    private void RefreshButtons()
    {
        var languages = (LangType[])Enum.GetValues(typeof(LangType));
        // Pairs buttons with languages up to the shorter of the two lists. For example, 3 buttons
        // and 5 languages set only the first three languages; any extra buttons keep what they
        // had.
        for (int i = 0; i < _buttons.Length && i < languages.Length; i++)
        {
            _buttons[i].ChangeLanguage(languages[i]);
        }
    }
}
