/*
 * A draggable UI widget that acts either as the live selector or as a hidden background.
 * Initialize records its home anchored position and sets its look. Only the active widget handles
 * drags: it moves horizontally and reports to the owning SlideSelector, which drives the scale and
 * alpha of both widgets and calls reset when the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SlideSelectorWidget : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameObject[] icon;

	private Vector2 anchoredPosition;
	private RectTransform rTransform;
	private CanvasGroup canGroup;
	private SlideSelector selector;

	private bool isActive = true;
    private int lastI = -1;
	void Awake(){
		rTransform = GetComponent<RectTransform>();
		canGroup = GetComponent<CanvasGroup>();
	}

	public void Initialize(SlideSelector _selector, bool _active){

		selector = _selector;

		// Initialize may run before this object's Awake, so the components are fetched here when
		// they are not yet cached.
		if (!canGroup) {
			rTransform = GetComponent<RectTransform>();
			canGroup = GetComponent<CanvasGroup>();
		}

		anchoredPosition = rTransform.anchoredPosition;
		isActive = _active;

		if (isActive) {
			
			canGroup.interactable = true;
			canGroup.blocksRaycasts = true;
			canGroup.alpha = 1;

			rTransform.localScale = Vector2.one * 1f;
		
		} else {
			
			canGroup.alpha = 0;
			canGroup.interactable = false;
			canGroup.blocksRaycasts = false;

			rTransform.localScale = Vector2.one * 0f;
		}

		rTransform.anchoredPosition = anchoredPosition;
	}

    public void SetIcon(int i)
    {
        // A value of -1 means no icon has been shown yet; otherwise the previous icon is hidden so
        // that only one stays visible.
        if(lastI > -1)
            icon[lastI].SetActive(false);

        icon[i].SetActive(true);
        lastI = i;
    }

	public void setDockPercentage(float percent)
	{
		// Values are capped at 1.2, so a drag past endDragPos can overshoot full size slightly but
		// cannot grow further.
		percent = Mathf.Clamp (percent, 0, 1.2f);

		canGroup.alpha = percent;
		rTransform.localScale = Vector2.one * percent;
	}

	public void setUndockPercentage(float percent)
	{
		percent = Mathf.Clamp (percent, 0, 1.2f);

		canGroup.alpha = percent;
		rTransform.localScale = Vector2.one * percent;
	}

	/// <summary>
	/// Restores the home position and the look set in Initialize; the interactable and raycast
	/// flags are not touched.
	/// </summary>
	public void reset(){
		
		if (isActive) {
			
			canGroup.alpha = 1;
			rTransform.anchoredPosition = anchoredPosition;
			rTransform.localScale = Vector2.one * 1;

		} else {
			canGroup.alpha = 0;
			rTransform.anchoredPosition = anchoredPosition;
			rTransform.localScale = Vector2.one * 0;
		}
	}

	public void OnBeginDrag(PointerEventData eventData){

		if (!isActive) {
			return;
		}

	}

	public void OnDrag(PointerEventData eventData){

		if (!isActive) {
			return;
		}

		Vector2 pos = rTransform.anchoredPosition;
		pos.x += eventData.delta.x;
		
		rTransform.anchoredPosition = pos;

		selector.CurrentWidgetDrag (pos.x);
	}

	public void OnEndDrag(PointerEventData eventData){
		if (!isActive) {
			return;
		}

		selector.DragDone (rTransform.anchoredPosition.x);
	}
}
