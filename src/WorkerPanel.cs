/*
 * Runs the staff panel, which switches between a worker list and a director list with two toggles
 * and closes through UIManager. BaseUI drives it through OnAwake, OnInit, OnShow and OnHide.
 * OnAwake wires the buttons, and each opening starts on the worker list.
 */
using UnityEngine;
using UnityEngine.UI;

//员工面板类
public class WorkerPanel : BaseUI
{

    //关闭按钮
    public Button closeBtn;
    //员工切换
    public Toggle workerToggle;
    //商业顾问切换
    public Toggle directorToggle;
    //员工显示
    public WorkerSria workerSria;
    //商业顾问显示
    public DirectorSria directorSria;
    public RectTransform workerScroll;

    protected override void OnAwake()
    {
        base.OnAwake();
        //关闭按钮添加点击事件
        closeBtn.onClick.AddListener(OnClose);
        //员工toggle添加点击事件
        workerToggle.onValueChanged.AddListener((value) => {  OnToggleClick(workerToggle, value); });
        //商业顾问toggle添加点击
        directorToggle.onValueChanged.AddListener((value) => {  OnToggleClick(directorToggle, value); });
    }

    protected override void OnInit()
    {
        base.OnInit();
        SetToggleState();
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        UIMain.instance.SetToggleState(gameObject.name, false, ShopTag.Booster);
        //显示员工
        ShowWorkers();
        // If the worker toggle was off, setting it fires onValueChanged. OnToggleClick then plays
        // the click sound and refreshes the worker list a second time.
        workerToggle.isOn = true;
    }
    protected override void OnHide()
    {
        base.OnHide();
    }

    //关闭员工面板
    private void OnClose()
    {
        UIManager.Instance().Close(gameObject.name);
        UIMain.instance.OnTogglePanelClose(gameObject.name);
    }

    //toggle响应事件
    private void OnToggleClick(Toggle toggle, bool value)
    {
        DebugUtil.Log("toggle click: " + toggle.name + value);
        //如果取消则不执行
        if (!value)
            return;

        SoundManager.instance.PlaySound("Click");

        //开关切换
        switch (toggle.name)
        {
            case "WorkerToggle":
                ShowWorkers();
                break;
            case "DirectorToggle":
                ShowDirectors();
                break;
        }
    }
    //显示员工
    private void ShowWorkers()
    {
        //显示员工滑动框
        workerSria.gameObject.SetActive(true);
        workerSria.RefreshViews();
        //隐藏顾问滑动框
        directorSria.gameObject.SetActive(false);
    }
    //显示顾问
    private void ShowDirectors()
    {
        //隐藏员工滑动框
        workerSria.gameObject.SetActive(false);
        //显示顾问滑动框
        directorSria.gameObject.SetActive(true);
        // Each switch refreshes the list it shows, so the director list is rebuilt every time it
        // is selected.
        directorSria.UpdateViews();
    }

    //设置toggle状态
    private void SetToggleState()
    {
    }
}
