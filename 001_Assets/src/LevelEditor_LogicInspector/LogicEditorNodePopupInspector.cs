/*
 * Drives the popup that follows the selected node in the logic editor. It places the popup and two
 * selection highlights at the node, moves the node forward in z, and restores the node's z when
 * another node is selected or the popup is disabled. A newNode flag picks the highlight used for
 * freshly created nodes. The delete and connect buttons depend on whether the node is a group or
 * the initial node. Each frame it hides the connect button during drags and opens a delete
 * confirmation when Delete is pressed.
 */
using UI;
using UnityEngine;

namespace LevelEditor
{
    public class LogicEditorNodePopupInspector : LevelEditorInspector
    {
        [SerializeField] RadioItem btnDelete;
        [SerializeField] GameObject selectionHighlightNormal;
        [SerializeField] GameObject selectionHighlightNew;
        [SerializeField] GameObject btnConnect;
        [SerializeField] GameObject deleteConfirm;
        [SerializeField] public LogicEditorNodeDragArea dragArea;

        LogicEditorNode node;
        bool hiddenConnectInDragging;
        Renderer selectionHighlightNewR;
        bool newNode;

        public void Show(object _entity, bool _newNode)
        {
            // Reopening the popup on the same node keeps the new-node highlight even when false is
            // passed.
            if (node == (LogicEditorNode)_entity && newNode)
                _newNode = true;

            newNode = _newNode;
            Show(_entity);
        }

        public override void Show(object _entity)
        {
            var _node = (LogicEditorNode)_entity;

            // The previous node gets its z reset before the reference is replaced.
            if (node != null && _node != node)
                LeaveNode();

            node = _node;

            base.Show(_entity);

            UpdateHightlight();

            // Move node UI to front z
            var localPos = node.transform.localPosition;
            localPos.z = -0.5f;
            transform.localPosition = localPos;
            selectionHighlightNormal.transform.position = transform.position;
            selectionHighlightNew.transform.position = transform.position;

            // The node goes to z -0.525, 0.025 past the popup's -0.5 in the same direction.
            PushNodeFront();

            if (node is LogicEditorGroupNode)
                ShowGroupNode();
            else
                ShowDefault();
        }

        void UpdateHightlight()
        {
            // The highlights are reparented to the popup's parent, and only the one matching
            // newNode is active.
            selectionHighlightNormal.transform.parent = transform.parent;
            selectionHighlightNew.transform.parent = transform.parent;

            if (newNode)
            {
                selectionHighlightNormal.SetActive(false);
                selectionHighlightNew.SetActive(true);

                if (selectionHighlightNewR == null)
                    selectionHighlightNewR = selectionHighlightNew.GetComponent<Renderer>();
            }
            else
            {
                selectionHighlightNormal.SetActive(true);
                selectionHighlightNew.SetActive(false);
            }
        }

        public void UpdatePopup(LogicEditorNode selNode = null)
        {
            if (selNode != null)
            {
                // Selecting a different node ends the new-node state.
                if (selNode != node)
                    newNode = false;

                node = selNode;
                UpdateHightlight();
            }

            if (node == null || !node.IsVisible)
            {
                selectionHighlightNormal.SetActive(false);
                selectionHighlightNew.SetActive(false);
                return;
            }

            selectionHighlightNormal.transform.position = node.transform.position;
            var shPos = selectionHighlightNormal.transform.localPosition;
            // The highlight is placed at the node and then moved 0.025 along local z; both
            // highlights share that local position.
            shPos.z += 0.025f;
            selectionHighlightNormal.transform.localPosition = shPos;
            selectionHighlightNew.transform.localPosition = shPos;
        }

        public LogicEditorNode GetNode()
        {
            return node;
        }

        private void ShowDefault()
        {
            // The initial node cannot be deleted, so its delete button is disabled. Group nodes
            // always allow deletion and never show the connect button.
            btnDelete.Toggle(!LogicEditorManager.IsInitialNode(node));
            btnConnect.SetActive(true);
        }

        private void ShowGroupNode()
        {
            btnDelete.Toggle(true);
            btnConnect.SetActive(false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            LeaveNode();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            PushNodeFront();
        }

        void Update()
        {
            if (dragArea != null && btnConnect != null)
            {
                // hiddenConnectInDragging records that this code hid the button, so it is restored
                // only in that case and not after ShowGroupNode hid it.
                if (dragArea.IsDragging() && btnConnect.activeSelf)
                {
                    hiddenConnectInDragging = true;
                    btnConnect.SetActive(false);
                }
                else if (!dragArea.IsDragging() && hiddenConnectInDragging)
                {
                    hiddenConnectInDragging = false;
                    btnConnect.SetActive(true);
                }
            }

            HandleShortcuts();
        }

        void LeaveNode()
        {
            // Reset node state
            var localPos = node.transform.localPosition;
            localPos.z = 0.0f;
            node.transform.localPosition = localPos;

            UpdatePopup();
        }

        void PushNodeFront()
        {
            var localPos = node.transform.localPosition;
            localPos.z = -0.525f;
            node.transform.localPosition = localPos;
        }

        void HandleShortcuts()
        {
            if (node == null)
                return;

            // Delete the node on pressing delete if it's not an init node
            if (!LogicEditorManager.IsInitialNode(node) && Input.GetKeyDown(KeyCode.Delete))
                deleteConfirm.SetActive(true);
        }
    }
}
