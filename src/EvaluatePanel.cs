/*
 * Asks the player for a star rating. Each show clears the stars and resets the rating to 0.
 * SetStars records the chosen rating and lights that many stars. Submit opens the app market for
 * high ratings or mail for low ones, then marks the game as evaluated and closes. Cancel closes
 * without saving anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvaluatePanel : BaseUI
{
    public GameObject[] stars;
    public Button submitBtn;
    public Button cancelBtn;

    private int rating;

    protected override void OnInit()
    {
        base.OnInit();

        submitBtn.onClick.AddListener(OnSubmit);
        cancelBtn.onClick.AddListener(OnCancel);
    }

    protected override void OnShow(object[] param)
    {
        base.OnShow(param);

        rating = 0;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

    }

    /// <summary>
    /// Lights the first rating stars. The rating is the one submitted and can be 0.
    /// </summary>
    public void SetStars(int rating)
    {

        this.rating = rating;

        for (int i = 0; i < stars.Length; i++)
        {
            // Lights stars whose index is below the rating. SetStars(3) lights indices 0–2, and
            // any larger rating lights every star.
            if (i < rating)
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
        // Only 4 or more goes to the store. If opening the market throws, the store web page for
        // this app's identifier is opened instead.
        if (rating > 3)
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
                // Ratings of 3 or less, including 0, try to send mail. Any exception is swallowed.
                NetUtil.SendMail();
            }
            catch (System.Exception)
            {
            }
        }

        // Set after either branch, even when the store or mail attempt failed. Cancel never sets
        // it.
        GameSave.Instance().saveData.IsEvaluated = true;
        UIManager.Instance().Close(gameObject.name);
    }

    private void OnCancel()
    {
        UIManager.Instance().Close(gameObject.name);
    }
}
