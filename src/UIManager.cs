/*
 * Lazily built singleton that places UI prefabs on four layers under the scene's UICanvas. On
 * first use it finds UICanvas and stretches the main, panel, popup and tip layers over it in that
 * order, so later layers draw above earlier ones. Open loads a prefab from Resources/Panels once,
 * caches its BaseUI by name, parents it to the layer its type selects and shows it. Close hides it
 * and, for panels and tips, turns that layer's dim off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIManager
{
	private static UIManager _instance = null;
	private Transform canvas;
	/// <summary>
	/// These initializers create the layer objects in the active scene when Instance first runs.
	/// </summary>
	private GameObject mainLayer = new GameObject();
	private GameObject panelLayer = new GameObject();
	private GameObject popupLayer = new GameObject();
	private GameObject tipLayer = new GameObject();

	private Dictionary<string, BaseUI> _uiDic = new Dictionary<string, BaseUI>();

	private UIManager()
	{
		_init();
	}

	public static UIManager Instance()
	{
		if (_instance == null) {
			_instance = new UIManager();
		}

		return _instance;
	}

	public void Clear()
	{
		if (_instance != null) {
			// Only the reference is dropped: the layers and cached UIs stay in the scene, and the
			// next Instance call builds new layers with an empty cache.
			_instance = null;
		}
	}

	private void _init()
	{
		canvas = GameObject.Find("UICanvas").transform;

		_addLayers();
	}

	private void _addLayers()
	{
		initLayer(mainLayer, "mainLayer", canvas);
		initLayer(panelLayer, "panelLayer", canvas);
		initLayer(popupLayer, "popLayer", canvas);
		initLayer(tipLayer, "tipLayer", canvas);
	}

	private void initLayer(GameObject layer, string name, Transform parent)
	{
		layer.name = name;
		RectTransform rect = layer.AddComponent<RectTransform> ();
		layer.transform.SetParent(parent);
		rect.localScale = Vector3.one;
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.offsetMax = Vector2.zero;
		rect.offsetMin = Vector2.zero;

		switch (name) {
		case "panelLayer":
			_addPanelMask ();
			break;
		
		case "tipLayer":
			_addTipMask ();
			break;
		}
	}

	private void _addPanelMask()
	{
		// The layer's Image is a 40% black dim, which stays hidden and lets clicks through until
		// shown.
		Image image = panelLayer.AddComponent<Image> ();
		image.color = new Color (0f, 0f, 0f, 0.4f);
		image.raycastTarget = false;
		// Mask also clips children to the layer's rectangle; with showMaskGraphic off, the Image
		// is not drawn.
		Mask mask = panelLayer.AddComponent<Mask> ();
		mask.showMaskGraphic = false;
	}

	private void _addTipMask()
	{
		Image image = tipLayer.AddComponent<Image> ();
		image.color = new Color (0f, 0f, 0f, 0.4f);
		image.raycastTarget = false;
		Mask mask = tipLayer.AddComponent<Mask> ();
		mask.showMaskGraphic = false;
	}

	private void _showPanelMask(bool value)
	{
		panelLayer.GetComponent<Mask> ().showMaskGraphic = value;
		// With raycastTarget on, the dim catches clicks meant for the layers beneath.
		panelLayer.GetComponent<Image> ().raycastTarget = value;
	}

	private void _showTipMask(bool value)
	{
		tipLayer.GetComponent<Mask> ().showMaskGraphic = value;
		tipLayer.GetComponent<Image> ().raycastTarget = value;
	}

	private BaseUI _createUI(string name)
	{
		BaseUI ui = null;

		// A cached UI is reused as it is; only the first Open of a name loads the prefab,
		// instantiates it and runs UIInit.
		if (_uiDic.ContainsKey (name)) {
			ui = _uiDic [name];
		} else {
			GameObject uiObject = UnityEngine.Object.Instantiate (Resources.Load<GameObject> ("Panels/" + name));
			uiObject.gameObject.name = name;
			ui = uiObject.GetComponent<BaseUI> ();
			ui.UIInit ();
			_uiDic.Add (name, ui);
		}

		return ui;
	}

	private void _addToMainLayer(BaseUI ui)
	{
		ui.transform.SetParent (mainLayer.transform, false);
	}

	private void _addToPanelLayer(BaseUI ui)
	{
		_showPanelMask (true);
		// SetParent with false keeps the prefab's local layout rather than its world position.
		ui.transform.SetParent (panelLayer.transform, false);
	}

	private void _addToPopupLayer(BaseUI ui)
	{
		ui.transform.SetParent (popupLayer.transform, false);
	}

	private void _addToTipLayer(BaseUI ui)
	{
		_showTipMask (true);
		ui.transform.SetParent (tipLayer.transform, false);
	}

	public void Open(string name, params object[] args)
	{
		BaseUI ui = _createUI (name);
		if (ui == null) {
			return;
		}

		switch (ui.type) {
		case UIType.Main:
			_addToMainLayer (ui);
			break;

		case UIType.Panel:
			_addToPanelLayer (ui);
			break;

		case UIType.Popup:
			_addToPopupLayer (ui);
			break;

		case UIType.Tip:
			_addToTipLayer (ui);
			break;

		default:
			throw new System.Exception ("unknown UIType: " + ui.type);
		}

		ui.Show (args);
	}

	public void Close(string name)
	{
		if (_uiDic.ContainsKey (name)) {
			_uiDic [name].Hide ();

			// The dim belongs to the whole layer, so closing any Panel or Tip turns it off.
			switch (_uiDic [name].type) {
			case UIType.Panel:
				_showPanelMask (false);
				break;

			case UIType.Tip:
				_showTipMask (false);
				break;
			}
		}
	}

	public BaseUI GetPanel(string name)
	{
		if (_uiDic.ContainsKey (name)) {
			return _uiDic [name].GetComponent<BaseUI> ();
		} else {
			return null;
		}
	}
}
