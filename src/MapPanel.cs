/*
 * Shows the city map with one button for each row of the "City" table. Unlocked cities also show
 * their offline earnings and stage progress, the car sits at the selected city, and the cloud and
 * scroll limit are placed by the number of owned cities. Table data and listeners are set up once
 * in OnInit, and each OnShow re-reads the selected city, medals and diamonds, then refreshes
 * positions and texts. City ids are strings counting from "1", while arrays count from 0, so the
 * id is always index + 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class MapPanel : BaseUI
{
    [Header("ScrollView")]
    [SerializeField]
    private ScrollRect m_MapView;
    [SerializeField]
    private Transform m_ScorllContent;

    [Header("Cloud")]
    [SerializeField]
    private Image m_Cloud;

    [Header("Car")]
    [SerializeField]
    private Transform m_Car;

    [Header("Close")]
    [SerializeField]
    private Button m_CloseBtn;

    [Header("Car Position")]
    [SerializeField]
    private Transform[] m_CarPositionArray;

    [Header("ButtonArray")]
    [SerializeField]
    private Button[] m_ButtonArray;

    [Header("CloudPos")]
    [SerializeField]
    private Transform[] m_CloudPositionArray;

    [Header("CityName")]
    [SerializeField]
    private Text[] m_NameArray;

    [Header("CityOffline")]
    [SerializeField]
    private Text[] m_OfflineArray;

    [Header("CityUnlock")]
    [SerializeField]
    private Text[] m_UnlockPipolineText;

    /// <summary>
    /// Entry n is the lowest content y allowed when the player owns n + 2 cities, read by OnScroll
    /// at index GetCities().Count - 2.
    /// </summary>
    [Header("ViewClampPos")]
    [SerializeField]
    private Vector3[] scorllPositionArray;

    [Header("UI")]
    [SerializeField]
    private RectTransform m_diamondBack;

    [Header("UI")]
    [SerializeField]
    private RectTransform m_medalBack;

    [SerializeField]
    private Text m_MedalText;
    [SerializeField]
    private Text m_DiamondText;

    private bool isScrollClamp;

    private int m_CurrentCity;

    private List<Dictionary<string, string>> m_CityTableData;

    protected override void OnInit()
    {
        base.OnInit();
        m_CityTableData = GameData.getRecords("City");
        Init();
        SetDiamondActive();
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetToggleState(gameObject.name, false, ShopTag.Booster);
        m_CurrentCity = int.Parse(CityManager.Instance().SelectedCity);
        m_MedalText.text = Player.Instance().Medal.ToString();
        m_DiamondText.text = Player.Instance().Diamond.ToString();
        isScrollClamp = IsScrollClamp();
        CloudMoving();
        ViewMoving();
        UpdateUI();
    }

    private void Init()
    {
        m_MapView.onValueChanged.AddListener(OnScroll);
        m_CloseBtn.onClick.AddListener(OnClose);
        // Buttons are wired per table row, so m_ButtonArray needs at least as many entries as the
        // City table has rows. The index is copied so that each lambda keeps its own value rather
        // than the loop variable's final one.
        for (int i = 0; i < m_CityTableData.Count; i++)
        {
            var index = i;
            m_ButtonArray[i].onClick.AddListener(() => { OnChangeCity(index); });
        }
    }

    private void UpdateUI()
    {
        // The first saveData.City.Count rows are treated as unlocked. For example, with 3 saved
        // cities, rows 0-2 show their button and stats and the rest are hidden.
        var unlockCity = GameSave.Instance().saveData.City.Count;
        for (int i = 0; i < m_CityTableData.Count; i++)
        {
            if (i < unlockCity)
            {
                m_ButtonArray[i].gameObject.SetActive(true);
                m_OfflineArray[i].transform.parent.gameObject.SetActive(true);
                // The selected city shows "0" offline money, and so does any city whose offline
                // award is not ready.
                if (CityManager.Instance().SelectedCity == (i + 1).ToString())
                {
                    m_OfflineArray[i].text = "0";
                }
                else if(CityManager.Instance().GetCity((i + 1).ToString()).IsOfflineAwardReady())
                {
                    m_OfflineArray[i].text = StringUtil.MoneyFormat(CityManager.Instance().GetCity((i + 1).ToString()).GetOfflineMoney());
                }
                else
                {
                    m_OfflineArray[i].text = "0";
                }
                m_UnlockPipolineText[i].transform.parent.gameObject.SetActive(true);
                // Progress is shown against a fixed total of ten, e.g. "4/10".
                m_UnlockPipolineText[i].text = CityManager.Instance().GetCity((i + 1).ToString()).GetActiveStageCount() + "/10";
            }
            else
            {
                m_ButtonArray[i].gameObject.SetActive(false);
                m_OfflineArray[i].transform.parent.gameObject.SetActive(false);
                m_UnlockPipolineText[i].transform.parent.gameObject.SetActive(false);
            }

            if (i == m_CurrentCity - 1)
            {
                m_Car.localPosition = m_CarPositionArray[i].localPosition;
            }
            m_NameArray[i].text = LocalizationManager.Instance().GetText(m_CityTableData[i]["Name"]);
        }
    }

    private bool IsScrollClamp()
    {
        // Clamping is on only when an entry exists for the owned city count. With 4 cities and
        // three entries, 4 - 2 = 2 < 3 is true; with 5 cities, 3 < 3 is false and scrolling is not
        // clamped.
        return CityManager.Instance().GetCities().Count - 2 < scorllPositionArray.Length;
    }

    private void SetDiamondActive()
    {
    }

    private void OnClose()
    {
        UIManager.Instance().Close("MapPanel");
        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().OnTogglePanelClose(gameObject.name);
    }

    private void OnChangeCity(int index)
    {
        DebugUtil.Log("on change city:" + index);
        // The city change is handed to AdsLogic.ShowInterstitial as a callback instead of being
        // made here.
        AdsLogic.ShowInterstitial("Map",null, () => {
            CityManager.Instance().ChangeCity((index + 1).ToString());
        });
    }

    private void CloudMoving()
    {
        // The cloud marker uses the same owned-count-minus-two index as the scroll limit, e.g.
        // index 1 for three cities.
        m_Cloud.transform.localPosition = m_CloudPositionArray[CityManager.Instance().GetCities().Count - 2].localPosition;
    }

    private void ViewMoving()
    {
        float selectedCity = float.Parse(CityManager.Instance().SelectedCity);
        // Cities 1 and 2 jump straight to the bottom. A later city tweens over 0.5 s, after a 0.3
        // s delay, to selected / rowCount + 0.1; for example, city 4 of 8 rows gives 0.6.
        if (selectedCity <= 2)
        {
            m_MapView.verticalNormalizedPosition = 0;
        }
        else
        {
            m_MapView.DOVerticalNormalizedPos(selectedCity / m_CityTableData.Count + 0.1f, 0.5f).SetDelay(0.3f);
        }
    }

    private void OnScroll(Vector2 content)
    {
        if (isScrollClamp)
        {
            // Runs on every scroll change and overwrites the content's y, holding it between the
            // entry for the owned city count and 1000 while x is unchanged.
            m_ScorllContent.localPosition = new Vector2(m_ScorllContent.localPosition.x,
            Mathf.Clamp(m_ScorllContent.localPosition.y,
            scorllPositionArray[CityManager.Instance().GetCities().Count - 2].y,
            1000));
        }
    }
}
