/*
 * Reads the star count from the last character of its object's name, so a name ending in 4 gives
 * 4, and passes it to the EvaluatePanel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EvaluateStarClick : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        string obj_name = this.gameObject.name;
        // Only one character is parsed; a non-digit makes int.Parse throw.
        int starNumber = int.Parse(obj_name.Substring(obj_name.Length-1, 1));
        UIManager.Instance().GetPanel("EvaluatePanel").GetComponent<EvaluatePanel>().SetStars(starNumber);
    }
}
