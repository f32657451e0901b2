/*
 * Lazily created singleton that resolves localized text and sprites for one active language code.
 * The constructor first fills the saved language from the system language only when none is saved.
 * It then loads language sprites and all text records, and copies the saved language into
 * m_CurrentLanguage. ChangeLanguage updates both the saved and the current code, reloads the
 * sprites, and raises ChangeLanguageEvent so subscribers can refresh; EventClear drops every
 * subscriber.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager
{
    private static LocalizationManager instance;
    private string m_CurrentLanguage;
    /// <summary>
    /// Each record maps a language code to its text; GetText expects the record for id N at index
    /// N-1.
    /// </summary>
    private List<Dictionary<string, string>> m_LanguageDic = new List<Dictionary<string, string>>();

    public event Action ChangeLanguageEvent;

    public static LocalizationManager Instance()
    {
        if (instance == null)
        {
            instance = new LocalizationManager();
        }
        return instance;
    }

    public LocalizationManager()
    {
        LoadSystemLanguage();   //加载当前系统的语言
        LoadLanguageImage();    //加载所有语言的 Image
        LoadLanguageText();     //加载所有语言的 Text
        // This must follow LoadSystemLanguage so the saved language is already set on a first run.
        m_CurrentLanguage = GameSave.Instance().saveData.Language;  //当前游戏默认的语言
    }

    /// <summary>
    /// 加载所有语言的 Image
    /// </summary>
    public void LoadLanguageImage()
    {
        //加载Sprite
        ResManager.LoadLanguage();
    }

    /// <summary>
    /// 加载所有语言的 Text
    /// </summary>
    public void LoadLanguageText()
    {
        //加载所有语言的文本并保存字典
        m_LanguageDic = GameData.getRecords("Language", null);
    }

    /// <summary>
    /// 更改当前的语言
    /// </summary>
    /// <param name="language"></param>
    public void ChangeLanguage(string language)
    {
        //保存存档数据并刷新默认语言
        GameSave.Instance().saveData.Language = language;

        // Text is not reloaded, because every record already holds all languages and only the
        // lookup key changes.
        m_CurrentLanguage = language;

        //更新图片语言
        LoadLanguageImage();
        // The null check avoids throwing when nothing is subscribed.
        if (ChangeLanguageEvent != null)
        {
            ChangeLanguageEvent();
        }
    }

    /// <summary>
    /// 获取Sprite
    /// </summary>
    /// <param name="name">图片名称（无后缀）</param>
    /// <returns></returns>
    public Sprite GetSprite(string name)
    {
        return ResManager.LoadLanguageSprite(name);
    }

    /// <summary>
    /// 获取Text
    /// </summary>
    /// <param name="id">语言表-ID</param>
    /// <returns></returns>
    public string GetText(string id)
    {
        // Example: id "36" reads index 35. A non-numeric id throws a FormatException, and a record
        // lacking the current code throws a KeyNotFoundException.
        return m_LanguageDic[int.Parse(id) - 1][m_CurrentLanguage];
    }
    /// <summary>
    /// 获取Text langid为 文本面板内的 langid
    /// </summary>
    /// <param name="languageId"></param>
    /// <returns></returns>
    public string getDes(string languageId)
    {
        // Looks the record up by id rather than by list position, and reads the saved language,
        // which ChangeLanguage keeps equal to m_CurrentLanguage.
        Dictionary<string, string> record = GameData.getRecord("Language", languageId);
        return record[GameSave.Instance().saveData.Language];
    }

    /// <summary>
    /// 加载当前系统的语言
    /// </summary>
    private void LoadSystemLanguage()
    {
        // 已有语言设置时不加载系统语言
        if (GameSave.Instance().saveData.Language != null)
        {
            // A saved choice therefore survives restarts and overrides the device language.
            return;
        }
        // Chinese and ChineseSimplified both map to Zh_cn, and every unlisted language falls back
        // to En.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.German:     //德语
                GameSave.Instance().saveData.Language = "De";
                break;
            case SystemLanguage.Chinese:    //简体中文
                GameSave.Instance().saveData.Language = "Zh_cn";
                break;
            case SystemLanguage.ChineseSimplified:    //简体中文
                GameSave.Instance().saveData.Language = "Zh_cn";
                break;
            case SystemLanguage.ChineseTraditional:   //繁体中文
                GameSave.Instance().saveData.Language = "Zh_tw";
                break;
            default:
                GameSave.Instance().saveData.Language = "En";
                break;
        }
    }

    /// <summary>
    /// 清空本地化文本事件
    /// </summary>
    public void EventClear()
    {
        // Every subscriber is removed, so views must subscribe again to receive later language
        // changes.
        ChangeLanguageEvent = null;
    }
}
