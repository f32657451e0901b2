/*
 * Opens the award panel with the "investor" argument when the investor award is ready; otherwise a
 * click does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PathologicalGames;

public class InvestorClick : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
    {
        print("investor click!!!" + InvestorData.Instance().IsInvestorAwardReady());
        if (InvestorData.Instance().IsInvestorAwardReady())
        {
            UIManager.Instance().Open("AwardPanel", "investor");
        }
    }
}
