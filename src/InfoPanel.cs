/*
 * Shows statistics for the active city and the player: level, cash, income per second, income
 * totals, unlock counts, prestige, city count, fame and play time. OnShow subscribes to the money
 * and player events before filling every field once through UpdateUI. After that, changes to cash,
 * the two income totals and play time refresh only their own text, and the other fields keep the
 * values they had when the panel opened. OnHide removes the same four handlers, and the close
 * button asks UIManager to close "InfoPanel".
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class InfoPanel : BaseUI
{
    [Header("Button")]
    [SerializeField]
    private Button CloseBtn;

    [Header("Text")]
    [SerializeField]
    private Text level;
    [SerializeField]
    private Text availableCash;
    [SerializeField]
    private Text earningEfficiency;
    [SerializeField]
    private Text allAccumulatedIncome;
    [SerializeField]
    private Text accumulatedIncome;
    [SerializeField]
    private Text totalUnlockPipeline;
    [SerializeField]
    private Text totalUnlockAdvance;
    [SerializeField]
    private Text totalAllUnlockPipeline;
    [SerializeField]
    private Text totalAllUnlockAdvance;
    [SerializeField]
    private Text playtime;
    [SerializeField]
    private Text totalPrestige;
    [SerializeField]
    private Text totalCity;
    [SerializeField]
    private Text currentFame;

    protected override void OnAwake()
    {
        base.OnAwake();



        // The listener is attached in OnAwake rather than in OnShow, so reopening the panel does
        // not add it a second time.
        CloseBtn.onClick.AddListener(OnClose);
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        RegisterEvent();

        UpdateUI();
    }

    protected override void OnHide()
    {
        base.OnHide();
        RemoveEvent();
    }

    /// <summary>
    /// The three money fields are filled through the same handlers the money event calls, so the
    /// first fill and later refreshes format them the same way.
    /// </summary>
    private void UpdateUI()
    {
        OnUpdateAvailableCash();
        OnUpdateAllAccumulatedIncome();
        OnUpdateAccumulatedIncome();

        level.text = "LV." + CityManager.Instance().GetActiveCity().data.level;
        // Income per second is formatted with StringUtil.MoneyFormat, then " /S" is appended.
        earningEfficiency.text = StringUtil.MoneyFormat(CityManager.Instance().GetActiveCity().GetMoneyPerSec()) + " /S";
        // These two counts belong to the active city only, while the next two read player-wide
        // totals from the global statistics.
        totalUnlockPipeline.text = CityManager.Instance().GetActiveCity().totalPipeLine.ToString();
        totalUnlockAdvance.text = CityManager.Instance().GetActiveCity().totalAdvance.ToString();
        // The statistic comes back as an object, and Convert.ToString turns it into text, giving
        // an empty string for null.
        totalAllUnlockPipeline.text =
                 Convert.ToString(Player.Instance().GetStatisticsGlobalData("totalUnlock"));
        totalAllUnlockAdvance.text =
            Convert.ToString(Player.Instance().GetStatisticsGlobalData("totalAdvance"));

        totalPrestige.text = Player.Instance().GetMedalRate().ToString();
        totalCity.text = CityManager.Instance().GetCities().Count.ToString();
        currentFame.text = Player.Instance().Medal.ToString();
        playtime.text = TimeUtil.TimeFormat(Player.Instance().PlayTime);
    }

    private void RegisterEvent()
    {
        CityManager.Instance().AddMoneyEvent(OnUpdateAvailableCash);
        CityManager.Instance().AddMoneyEvent(OnUpdateAllAccumulatedIncome);
        CityManager.Instance().AddMoneyEvent(OnUpdateAccumulatedIncome);
        // PlayerEvent is a delegate event, so without the matching -= in RemoveEvent each show
        // would add one more OnUpdatePlayTime call.
        Player.Instance().PlayerEvent += OnUpdatePlayTime;
    }

    private void RemoveEvent()
    {
        CityManager.Instance().RemoveMoneyEvent(OnUpdateAvailableCash);
        CityManager.Instance().RemoveMoneyEvent(OnUpdateAllAccumulatedIncome);
        CityManager.Instance().RemoveMoneyEvent(OnUpdateAccumulatedIncome);
        Player.Instance().PlayerEvent -= OnUpdatePlayTime;
    }

    private void OnUpdateAvailableCash()
    {
        availableCash.text = StringUtil.MoneyFormat(CityManager.Instance().GetActiveCity().data.money);
    }

    private void OnUpdateAllAccumulatedIncome()
    {
        // The "totalMoney" statistic is converted to double before formatting, unlike the city
        // total, which is passed straight in.
        allAccumulatedIncome.text = StringUtil.MoneyFormat(Convert.ToDouble(Player.Instance().GetStatisticsGlobalData("totalMoney")));
    }

    private void OnUpdateAccumulatedIncome()
    {
        accumulatedIncome.text = StringUtil.MoneyFormat(CityManager.Instance().GetActiveCity().totalMoney);
    }

    private void OnUpdatePlayTime()
    {
        playtime.text = TimeUtil.TimeFormat(Player.Instance().PlayTime);
    }

    private void OnClose()
    {
        UIManager.Instance().Close("InfoPanel");
    }
}
