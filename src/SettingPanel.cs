using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings: music and sound on or off (their toggles show the saved Music and Sound flags) and
/// the language picker, LanguagePanel, which shows the saved language.
/// </summary>
public class SettingPanel : BaseUI
{
    //close button
    public Button closeBtn;
    //music on/off
    public Toggle musicToggle;
    //sound on/off
    public Toggle soundToggle;
    //opens the language picker
    public Button languageBtn;

    protected override void OnAwake()
    {
        base.OnAwake();
        closeBtn.onClick.AddListener(OnClose);
        musicToggle.onValueChanged.AddListener(OnMusicToggle);
        soundToggle.onValueChanged.AddListener(OnSoundToggle);
        languageBtn.onClick.AddListener(OnLanguage);
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        UIMain.instance.SetToggleState(gameObject.name, false, ShopTag.Booster);
        musicToggle.isOn = GameSave.Instance().saveData.Music;
        soundToggle.isOn = GameSave.Instance().saveData.Sound;
    }

    private void OnClose()
    {
        UIManager.Instance().Close(gameObject.name);
        UIMain.instance.OnTogglePanelClose(gameObject.name);
    }

    private void OnMusicToggle(bool value)
    {
        if (value)
        {
            SoundManager.instance.StartMusic();
        }
        else
        {
            SoundManager.instance.StopMusic();
        }
    }

    private void OnSoundToggle(bool value)
    {
        SoundManager.instance.SoundToggle(value);
    }

    private void OnLanguage()
    {
        UIManager.Instance().Open("LanguagePanel", null);
    }
}
