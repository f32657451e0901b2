/*
 * UI animation helpers built on DOTween sequences and tweens, plus a coroutine for numbered sprite
 * frames and loaders that instantiate effect prefabs from Resources. Looping sequences are
 * returned so the caller can stop them later, for example through KillSequence. Floating text
 * instances are spawned from a PathologicalGames SpawnPool and despawned back into it when their
 * animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;

public static class UIAnimationUtil{
	
	/// <summary>
	/// UI弹出动画.
	/// </summary>
	/// <param name="transform">需要动画的UI.</param>
	public static void UIScaleOpen(Transform transform){
		// Starts at 0.8 scale, overshoots to 1.1 in 0.2 s, then settles to 1 in 0.1 s, giving a
		// pop effect.
		transform.localScale = new Vector3(0.8f, 0.8f);
		Sequence openSequence = DOTween.Sequence();//构建UI弹出动画
		openSequence.Append(transform.DOScale(1.1f, 0.2f));
		openSequence.Append(transform.DOScale(1f, 0.1f));
	}
	
	/// <summary>
	/// 按钮抖动动画.
	/// </summary>
	/// <param name="transform">抖动按钮.</param>
	/// <param name="minScale">最小缩放比例.</param>
	/// <param name="maxScale">最大缩放比例.</param>
	public static Sequence UIButtonShake(Transform transform, float minScale = 0.95f, float maxScale = 1f){
		Sequence sequence = DOTween.Sequence();
		sequence.Append(transform.DOScale(minScale, 0.3f));
		sequence.Append(transform.DOScale(maxScale, 0.3f));
		// A loop count of -1 repeats without end, so the 0.6 s cycle runs until the sequence is
		// killed.
		sequence.SetLoops(-1);
		return sequence;
	}
	
	/// <summary>
	/// UI图片渐变动画.
	/// </summary>
	/// <returns>The image fade.</returns>
	/// <param name="image">Image.</param>
	public static Sequence UIImageFade(Image image){
		Sequence sequence = DOTween.Sequence();
		sequence.Append(image.DOFade(0.2f, 1f));
		sequence.Append(image.DOFade(0.8f, 2f));
		// Fades to 20% alpha in 1 s, then back up to 80% in 2 s, repeating until killed.
		sequence.SetLoops(-1);
		return sequence;
	}
	
	/// <summary>
	/// 删除动画
	/// </summary>
	/// <param name="seq">动画对象.</param>
	/// <param name="complete">动画是否设为结束状态.</param>
	public static void KillSequence(Sequence seq, bool complete = false){
		// With complete set to true, the tweens jump to their end values before they are removed.
		seq.Kill(complete);
	}
	
	/// <summary>
	/// 文本位移渐变动画.
	/// </summary>
	public static void PlayFadeText(SpawnPool pool, string prefabName, string text, int areaOffset = 80, int textOffset = 60){
		Transform tran = pool.Spawn(prefabName);
		Text prefabText = tran.GetComponent<Text>();
		// The original colour is saved because the fade leaves alpha at 0 and pooled instances are
		// reused.
		Color color = prefabText.GetComponent<Text>().color;
		prefabText.text =  "+$" + text;
		// The random start lies within ±areaOffset horizontally and between -areaOffset and 0
		// vertically, relative to the parent.
		tran.localPosition = new Vector3(UnityEngine.Random.Range(-areaOffset, areaOffset), UnityEngine.Random.Range(-areaOffset, 0));
		// The text drifts up by textOffset over 1 s at constant speed, then fades out in 0.2 s.
		tran.DOBlendableLocalMoveBy(new Vector3(0, textOffset), 1f).SetEase(Ease.Linear).OnComplete(()=>{
			prefabText.DOFade(0, 0.2f).OnComplete(()=>{
				// The colour is restored before despawning so the next spawn is visible; the
				// activeSelf check skips despawning an instance that is already inactive.
				prefabText.color = color;
				if(tran.gameObject.activeSelf)
					pool.Despawn(tran);
			});
		});
	}
	
	/// <summary>
	/// 帧动画.
	/// </summary>
	/// <param name="resPath">图片路径名.</param>
	/// <param name="frames">共多少帧.</param>
	/// <param name="parent">挂载帧动画的对象(一般为动画图片的父物体).</param>
	/// <param name="interval">时间间隔.</param>
	public static IEnumerator PlayFrameAnimation(string resPath, int frames,Transform parent, float interval = 0.1f, bool loop = true)
	{
		parent.gameObject.SetActive(true);
		// Frames are numbered from 1, so resPath "fx/boom" with 3 frames loads fx/boom1 through
		// fx/boom3.
		int i = 1;
		Image img = parent.gameObject.GetComponent<Image>();
		while (i <= frames)
		{
			img.sprite = Resources.Load<Sprite>(resPath + i);
			img.SetNativeSize();
			yield return new WaitForSeconds(interval);
			i++;
			// When looping, the index wraps from frames+1 back to 1, so the while condition stays
			// true; only a non-looping run reaches the line below that hides the parent.
			if (loop && i > frames)
			{
				i -= frames;
			}
		}
		parent.gameObject.SetActive(false);

	}
	
	public static void SetAlpha(this Transform transform, float alpha){
		// Requires an Image on the transform; only the alpha channel changes.
		Color col = transform.GetComponent<Image>().color;
		col.a = alpha;
		transform.GetComponent<Image>().color = col;
	}
	
	/**<summary>加载并实例化图像特效</summary>*/
	public static GameObject AddAni(string animationName, Transform parent){
		// Prefabs are loaded by name from the Resources folder "Animation".
		return MonoBehaviour.Instantiate(Resources.Load<GameObject>("Animation/" + animationName), parent);
	}
	
	/**<summary>带坐标加载并实例化图像特效</summary>*/
	public static GameObject AddAni(string animationName, Transform parent, Vector3 pos)
	{
		// x is shifted left by 375 and z is set to 0, and the result is used as the world position
		// of the new instance under parent.
		return MonoBehaviour.Instantiate(Resources.Load<GameObject>("Animation/" + animationName), new Vector3(pos.x - 375, pos.y), Quaternion.identity, parent);
	}
}
