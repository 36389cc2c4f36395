/*
 * A horizontal list that snaps to one item. The items are the children of contentTransform in
 * sibling order, laid out in a row a fixed spacing apart, and the content is placed so that the
 * selected item is in the centre. A drag moves the content; on release the nearest item is
 * selected and the content slides to it. OnSelectionChanged comes whenever the selected index
 * changes, OnDelaySelection once it has stayed unchanged for a while (or at once on Select without
 * animation), so listeners can follow every change or only the settled one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JumpingCube
{
    public class EasyScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform contentTransform;

        [SerializeField] float spacing = 400f;

        /// <summary>
        /// Units per second at which the content slides to the selected item.
        /// </summary>
        [SerializeField] float snapSpeed = 2000f;

        /// <summary>
        /// Seconds the selection must stay unchanged before OnDelaySelection.
        /// </summary>
        [SerializeField] float selectionDelay = 0.5f;

        public event System.Action<int, GameObject> OnSelectionChanged;
        public event System.Action<int, GameObject> OnDelaySelection;

        int selectedIndex;
        bool dragging;
        bool waitingForDelay;
        float unchangedSeconds;

        public int GetSelectedIndex()
        {
            return selectedIndex;
        }

        /// <summary>
        /// Lays the children out in a row and puts the selected one in the centre at once.
        /// </summary>
        public void ResetChildrenPosition()
        {
            for (int i = 0; i < contentTransform.childCount; i++)
            {
                Transform child = contentTransform.GetChild(i);
                child.localPosition = new Vector3(i * spacing, child.localPosition.y, child.localPosition.z);
            }
            SetContentX(-selectedIndex * spacing);
        }

        /// <summary>
        /// Without animation the content jumps to the item and OnDelaySelection comes at once; with
        /// animation the content slides there and OnDelaySelection follows after the delay.
        /// </summary>
        public void Select(int index, bool animate)
        {
            ChangeSelection(index);
            if (!animate)
            {
                SetContentX(-selectedIndex * spacing);
                RaiseDelaySelection();
            }
        }

        /// <summary>
        /// Raises both events for the current item, so listeners have it before their first Update.
        /// The list may still be empty when its items are added later by others.
        /// </summary>
        void Start()
        {
            ResetChildrenPosition();
            if (contentTransform.childCount > 0)
            {
                if (OnSelectionChanged != null)
                {
                    OnSelectionChanged(selectedIndex, SelectedObject());
                }
                RaiseDelaySelection();
            }
        }

        /// <summary>
        /// While not dragged, the content slides to the selected item and the delay is counted.
        /// </summary>
        void Update()
        {
            if (dragging)
            {
                return;
            }

            float x = contentTransform.anchoredPosition.x;
            float step = snapSpeed * Time.unscaledDeltaTime;
            SetContentX(x + Mathf.Clamp(-selectedIndex * spacing - x, -step, step));

            if (waitingForDelay)
            {
                unchangedSeconds += Time.unscaledDeltaTime;
                if (unchangedSeconds >= selectionDelay)
                {
                    RaiseDelaySelection();
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            SetContentX(contentTransform.anchoredPosition.x + eventData.delta.x);
            ChangeSelection(NearestIndex());
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
            Select(NearestIndex(), true);
        }

        int NearestIndex()
        {
            int index = Mathf.RoundToInt(-contentTransform.anchoredPosition.x / spacing);
            return Mathf.Clamp(index, 0, contentTransform.childCount - 1);
        }

        void ChangeSelection(int index)
        {
            if (index == selectedIndex)
            {
                return;
            }

            selectedIndex = index;
            unchangedSeconds = 0f;
            waitingForDelay = true;
            if (OnSelectionChanged != null)
            {
                OnSelectionChanged(index, SelectedObject());
            }
        }

        void RaiseDelaySelection()
        {
            waitingForDelay = false;
            if (OnDelaySelection != null)
            {
                OnDelaySelection(selectedIndex, SelectedObject());
            }
        }

        GameObject SelectedObject()
        {
            return contentTransform.GetChild(selectedIndex).gameObject;
        }

        void SetContentX(float x)
        {
            contentTransform.anchoredPosition = new Vector2(x, contentTransform.anchoredPosition.y);
        }
    }
}
