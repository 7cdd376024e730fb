/*
 * Handles groups in the logic editor: a menu to rename, remove or collapse one NodeGroup, a node
 * type that stands in for a whole group on the canvas, and a pool of reusable NodeGroup instances.
 * Moving the group node carries the group's members with it, and each menu action reports the
 * change to LogicEditorManager. The pool is a static singleton set in Awake, so Get works only
 * after that Awake has run.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;
using System;
using Unity.Mathematics;

namespace LevelEditor
{
    #region Group menu

    public class LogicEditorGroupMenu : LevelEditorInspector
    {
        [SerializeField] GameObject validationError;
        [SerializeField] MUI_InputText input;
        [SerializeField] Button buttonRename;

        NodeGroup group;
        bool buttonEnabled;

        public void Show(NodeGroup group)
        {
            Show();

            input.text = group.groupName;
            validationError.SetActive(false);
            buttonRename.Toggle(false);
            buttonEnabled = false;
            this.group = group;
        }

        public void Accept()
        {
            // Names shorter than three characters are rejected. The length check uses the
            // untrimmed text, but the trimmed text is what gets stored.
            if (string.IsNullOrEmpty(input.text) || input.text.Length < 3)
            {
                validationError.SetActive(true);
                return;
            }

            group.SetTitle(input.text.Trim());
            LogicEditorManager.AlterChange();
            Hide();
        }

        public void Remove()
        {
            NodeGroupUtility.RemoveGroup(group);
            LogicEditorManager.AlterChange();
        }

        public void Collapse()
        {
            NodeGroupUtility.Collapse(group);
            LogicEditorManager.AlterChange();
        }

        /// <summary>
        /// The rename button is enabled only while the input differs from the current group name.
        /// buttonEnabled keeps Toggle from being called every frame.
        /// </summary>
        void Update()
        {
            if (input.text != group.groupName)
            {
                if (!buttonEnabled)
                {
                    buttonEnabled = true;
                    buttonRename.Toggle(true);
                }
            }
            else
            {
                if (buttonEnabled)
                {
                    buttonEnabled = false;
                    buttonRename.Toggle(false);
                }
            }
        }
    }

    #endregion
    #region Group node

    public sealed class LogicEditorGroupNode : LogicEditorNode
    {
        public override void OnMove(float3 position)
        {
            // Only the x and y change goes to the group: moving from (1, 1, 0) to (3, 2, -0.5)
            // moves the group by (2, 1, 0).
            var offset = (Vector3)position - transform.localPosition;
            offset.z = 0.0f;
            nodeGroup.Move(offset);
            transform.localPosition = position;
        }

        public override void OnLeave()
        {
            // The position is sampled before and after base.OnLeave. The x and y difference is
            // then applied to every member node and to the stored group position.
            var prevPos = transform.localPosition;
            base.OnLeave();

            var offset = transform.localPosition - prevPos;
            offset.z = 0.0f;
            
            foreach (var item in nodeGroup.nodes)
            {
                item.transform.localPosition += offset;
            }

            nodeGroup.SetPosition(nodeGroup.GetPosition() + offset);
        }

        public override void UpdateIcon()
        {
        }

        public override void UpdateTitle()
        {
            upperTitle.gameObject.SetActive(true);
            upperTitle.text = nodeGroup.groupName;
            upperArea.Calculate();
        }
    }

    #endregion

    #region Group pool

    public class LogicEditorGroupPool : MonoBehaviour
    {
        [SerializeField] NodeGroup prefab;

        const int PoolSize = 25;

        static LogicEditorGroupPool instance;
        List<NodeGroup> pool = new();

        void Awake()
        {
            instance = this;

            Expand();
        }

        /// <summary>
        /// Reuses the first pooled group whose alive flag is false, or grows the pool when none is
        /// free, and marks the result alive.
        /// </summary>
        public static NodeGroup Get()
        {
            var nodeGroup = instance.Find();

            if (nodeGroup == null)
                nodeGroup = instance.Expand();

            nodeGroup.alive = true;
            return nodeGroup;
        }

        NodeGroup Find()
        {
            var count = pool.Count;
            for (int i = 0; i < count; i++)
            {
                if (!pool[i].alive)
                    return pool[i];
            }

            return null;
        }

        NodeGroup Expand()
        {
            // Raises the capacity and creates 25 inactive instances under this object, then
            // returns the element at Capacity minus PoolSize. The first expansion raises capacity
            // from 0 to 25 and returns index 0; the second returns index 25.
            pool.Capacity += PoolSize;
            for (int i = 0; i < PoolSize; i++)
            {
                var item = Instantiate(prefab, transform);
                item.gameObject.SetActive(false);
                pool.Add(item);
            }

            return pool[pool.Capacity - PoolSize];
        }
    }

    #endregion
}
