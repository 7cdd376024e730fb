/*
 * Finds the logic nodes that reference a given nation and highlights them. FetchNodes refills one
 * shared static list with each node whose logic is an ILogicNationRef listing that nation. IsUsed
 * reports whether that list is non-empty, and MarkNodes paints its nodes with the review material
 * and shows this object. Disabling the object restores the default materials; MarkNodes needs
 * Awake to have set the instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor
{
    public class LogicEditorNodeNationsLinker : MonoBehaviour
    {
        /// <summary>
        /// Scratch list shared by all calls; each call to FetchNodes overwrites the previous
        /// result.
        /// </summary>
        private readonly static List<LogicEditorNode> nodes = new();
        
        private static LogicEditorNodeNationsLinker instance;

        private void Awake()
        {
            instance = this;
        }

        private void OnDisable()
        {
            LogicNodeDrawer.SetDefaultMaterial();
            // If only this component is disabled, the whole GameObject is deactivated as well.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        public static bool IsUsed(eNation nation)
        {
            FetchNodes(nation);

            return nodes.Count > 0;
        }
        
        public static void MarkNodes(eNation nation)
        {
            FetchNodes(nation);

            foreach (LogicEditorNode node in nodes)
            {
                node.renderer.sharedMaterial = LogicNodeDrawer.GetSelectionMaterial(LogicNodeDrawer.SelectType.Review);
            }

            instance.gameObject.SetActive(true);
        }

        private static void FetchNodes(eNation nation)
        {
            nodes.Clear();
            foreach (LogicEditorNode node in LogicEditorManager.GetNodes())
            {
                if (node.LogicRef is not ILogicNationRef nodeRef)
                {
                    continue;
                }

                for (int i = 0; i < nodeRef.NationRef.Length; i++)
                {
                    if (nodeRef.NationRef[i] == nation)
                    {
                        nodes.Add(node);
                        // Stops at the first match, so a node listing the same nation twice is
                        // added once.
                        break;
                    }
                }
            }
        } 
    }
}
