/*
 * Lets the player choose one of four languages with toggles and applies the choice through
 * LocalizationManager. Listeners are attached once in OnInit, and each OnShow switches on the
 * toggle for the saved language. Selecting any other toggle changes the language and closes the
 * panel at once, and the close button closes it without a change.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening;

public class LanguagePanel : BaseUI
{
    /// <summary>
    /// OnToggleEvent compares each toggle's GameObject name with the saved language code and
    /// switches on that name. A selection takes effect only if the names are exactly "En", "Zh_cn",
    /// "De" and "Zh_tw".
    /// </summary>
    public Toggle flag_En;
    public Toggle flag_Zh_cn;
    public Toggle flag_De;
    public Toggle flag_Zh_tw;
    public Button close;

    protected override void OnInit()
    {
        base.OnInit();
        AddListener();
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        // Setting isOn here also fires onValueChanged; OnToggleEvent leaves the saved language
        // alone, so the panel stays open.
        SetToggleIsOn();
    }

    private void AddListener()
    {
        // Each lambda passes its own toggle, so the one shared handler can tell which flag
        // changed.
        flag_En.onValueChanged.AddListener((value) => { OnToggleEvent(flag_En, value); });
        flag_Zh_cn.onValueChanged.AddListener((value) => { OnToggleEvent(flag_Zh_cn, value); });
        flag_De.onValueChanged.AddListener((value) => { OnToggleEvent(flag_De, value); });
        flag_Zh_tw.onValueChanged.AddListener((value) => { OnToggleEvent(flag_Zh_tw, value); });
        close.onClick.AddListener(OnClose);
    }

    private void SetToggleIsOn()
    {
        // A saved language outside the four codes switches no toggle on and leaves the toggles as
        // they were.
        switch (GameSave.Instance().saveData.Language)
        {
            case "En":
                flag_En.isOn = true;
                break;
            case "De":
                flag_De.isOn = true;
                break;
            case "Zh_cn":
                flag_Zh_cn.isOn = true;
                break;
            case "Zh_tw":
                flag_Zh_tw.isOn = true;
                break;
            default:
                break;
        }
    }

    private void OnToggleEvent(Toggle toggle, bool value)
    {
        // Toggles in a group also report the one being switched off; only the newly selected one
        // should act, and the saved language that OnShow switches on is not applied again.
        if (!value || toggle.name == GameSave.Instance().saveData.Language)
        {
            return;
        }
        switch (toggle.name)
        {
            case "En":
                LocalizationManager.Instance().ChangeLanguage("En");
                break;
            case "Zh_cn":
                LocalizationManager.Instance().ChangeLanguage("Zh_cn");
                break;
            case "De":
                LocalizationManager.Instance().ChangeLanguage("De");
                break;
            case "Zh_tw":
                LocalizationManager.Instance().ChangeLanguage("Zh_tw");
                break;
            default:
                break;
        }
        // Reached for every newly selected toggle that differs from the saved language, even one
        // whose name matched no case, so the panel closes whether or not ChangeLanguage ran.
        OnClose();
    }

    private void OnClose()
    {
        UIManager.Instance().Close("LanguagePanel");
    }
}
