/*
 * RefreshButtonIcon sets LangIcon's sprite from Language: RU and CN get their own sprites, and
 * every other language falls back to the English icon.
 */
using UnityEngine;

public class MenuGUILanguageButton : MonoBehaviour
{
    public LangType Language;
    public tk2dSprite LangIcon;

    public void RefreshButtonIcon()
    {
        switch (Language) {
            case LangType.RU:
                LangIcon.SetSprite("iconRu");
                break;

            case LangType.CN:
                LangIcon.SetSprite("iconCn");
                break;

            default :
                LangIcon.SetSprite("iconEn");
                break;
        }
    }
}
