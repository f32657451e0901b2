using UnityEngine;
using UnityEngine.UI;

public class EvaluatePanel : BaseUI
{
    public GameObject[] stars;
    public Button submitBtn;
    public Button cancelBtn;

    private int index;

    protected override void OnInit()
    {
        base.OnInit();

        submitBtn.onClick.AddListener(OnSubmit);
        cancelBtn.onClick.AddListener(OnCancel);
    }

    protected override void OnShow(object[] param)
    {
        base.OnShow(param);

        index = 0;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

    }

    /// <summary>
    /// Lights the first index stars. index is the rating submitted and can be 0.
    /// </summary>
    public void SetStars(int index)
    {

        this.index = index;

        for (int i = 0; i < stars.Length; i++)
        {
            if (i < index)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
    }

    private void OnSubmit()
    {
        // Four or more stars open the store page, falling back to the Play Store web page; three
        // or fewer try to open mail instead.
        if (index > 3)
        {
            try
            {
                NetUtil.OpenAppMarket();
            }
            catch (System.Exception)
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
            }
        }
        else
        {
            try
            {
                NetUtil.SendMail();
            }
            catch (System.Exception)
            {
            }
        }

        // Marked as evaluated whichever branch ran and even if mail failed, but not on cancel.
        GameSave.Instance().saveData.IsEvaluated = true;
        UIManager.Instance().Close(gameObject.name);
    }

    private void OnCancel()
    {
        UIManager.Instance().Close(gameObject.name);
    }
}
