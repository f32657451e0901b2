/*
 * Shows a loading bar while the "Game" scene loads with activation held. The bar does not track
 * the load. Over real frame time it rises to 80%, then the saved current city is loaded through
 * ResManager. After a short wait the bar tweens from 90% to 100%, and only when that tween
 * completes is the scene allowed to activate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class LoadingHandler : MonoBehaviour
{
    public Transform progressBack;
    public Image progressImage;
    public Text progressText;
    public Text loadingText;

    private AsyncOperation op;

    void Start()
    {
        UIManager.Instance().Clear();
        StartCoroutine(StartLoading());
    }

    IEnumerator StartLoading()
    {
        op = SceneManager.LoadSceneAsync("Game");
        op.allowSceneActivation = false;    //设置为false之后 加载到90%就不会继续加载 直接等待allowSceneActivation=true才开始跳转到新场景

        float currentProgress = 0;
        // This ramp takes about 0.8 seconds of frame time whatever the load's own progress is.
        while (currentProgress < 0.8f)
        {
            currentProgress += Time.deltaTime;
            progressImage.fillAmount = currentProgress;
            progressText.text = progressImage.fillAmount.ToString("P0");
            yield return new WaitForEndOfFrame();
        }
        // Runs only after the timed ramp, while the "Game" scene is still held back.
        ResManager.LoadScene(GameSave.Instance().saveData.CurrentCity);

        yield return new WaitForSeconds(0.05f);
        SetProgress(0.9f);
        progressImage.DOFillAmount(1, 0.5f).OnUpdate(() =>
         {
             SetProgress(progressImage.fillAmount);
         }).OnComplete(() =>
         {
             // Activation waits for the tween's completion, so the bar always reaches 100% before
             // the scene switch.
             op.allowSceneActivation = true;
         });
    }

    void SetProgress(float f)
    {
        progressImage.fillAmount = f;
        progressText.text = progressImage.fillAmount.ToString("P0");
    }
}
