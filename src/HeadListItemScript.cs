/*
 * Forwards a click on a head list entry to the head menu; headNumber -1 means the show-all-heads
 * entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeadListItemScript : MonoBehaviour, IPointerClickHandler {
	
	public HeadMenuScript headMenu;
	public Image headImage;
	public Animator animator;
	public int headNumber = -1;
	
	public void OnPointerClick(PointerEventData Data)
    {
		if (headNumber==-1) {
			headMenu.ShowAllHeadsClick();
		} else headMenu.ClickedHead(headNumber);
    }
}
