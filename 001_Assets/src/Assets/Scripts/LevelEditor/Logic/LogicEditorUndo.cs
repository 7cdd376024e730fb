/*
 * Keeps undo and redo history for the logic editor as three parallel snapshot stacks: logic graph
 * JSON, node groups and editor notes. RegisterUndo captures all three together, so their cursors
 * stay aligned. Undo and Redo step all three, reloading groups, then notes, then the graph. The
 * enabled state of the buttons comes from the logic stack alone. Undo also saves campaign
 * localization before it reloads.
 */
using System.Collections.Generic;
using JSON;
using UnityEngine;
using Button = UI.Button;

namespace LevelEditor
{
    public class LogicEditorUndo : MonoBehaviour
    {
        private readonly LogicUndo<JSONObject> logicUndo = new();
        private readonly LogicUndo<string> nodeGroupUndo= new();
        private readonly LogicUndo<string> editorNoteUndo= new();
        
        [SerializeField] private LogicEditorManager manager;
        [SerializeField] private Button btnUndo;
        [SerializeField] private Button btnRedo;

        /// <summary>
        /// Linear history with a cursor: currentVersion indexes the snapshot of the current state
        /// and is -1 when empty.
        /// </summary>
        private class LogicUndo<T>
        {
            /// <summary>
            /// RegisterUndo treats this capacity of 100 as the history limit.
            /// </summary>
            private readonly List<T> versions = new(100);
            private int currentVersion = -1;
        
            public bool CanUndo
            {
                get
                {
                    // Greater than 0, not 0 or more: the first snapshot is the baseline and cannot
                    // be undone past.
                    return currentVersion > 0;
                }
            }
            
            public bool CanRedo
            {
                get
                {
                    return currentVersion + 1 < versions.Count;
                }
            }

            public T Undo()
            {
                if (!CanUndo)
                {
                    // Returns default, which is null for JSONObject and string.
                    return default;
                }

                currentVersion--;
                return versions[currentVersion];
            }
        
            public T Redo()
            {
                if (!CanRedo)
                {
                    return default;
                }
            
                currentVersion++;
                return versions[currentVersion];
            }

            public void RegisterUndo(T save)
            {
                // Registering after an undo discards the redo branch: with 5 versions and the
                // cursor at 2, indices 3 and 4 are removed.
                if (currentVersion + 1 < versions.Count)
                {
                    versions.RemoveRange(currentVersion + 1, versions.Count - currentVersion - 1);
                }

                // When full, the oldest entry is dropped and the cursor stays put. With count 100
                // and cursor 99, the removal leaves 99 entries and the add puts the new one at
                // index 99. List does not shrink Capacity on RemoveAt, so the limit holds.
                if (versions.Count == versions.Capacity)
                {
                    versions.RemoveAt(0);
                }
                else
                {
                    currentVersion++;
                }
                
                versions.Add(save);
            }
            
            public void Clear()
            {
                versions.Clear();
                currentVersion = -1;
            }
        }

        public void Undo()
        {
            // Only the logic stack is checked; the other two are expected to move in step with it.
            if (!logicUndo.CanUndo) return;
            // Localization is saved by campaign type before the undo reload; Redo does not do
            // this.
            if (Project.Current.campaignData.type == Campaign.Type.Standard)
            {
                StandardCampaignLocalization.Save(Project.Current);
            }
            else
            {
                SocialCampaignLocalization.Save(Project.Current.campaignData);
            }
			
            // Inspectors are closed before any state is reloaded.
            LevelEditorInspector.HideAll();
            NodeGroupUtility.Load(nodeGroupUndo.Undo());
            Project.Current.CacheNotes(editorNoteUndo.Undo());
            LogicEditorManager.Load(logicUndo.Undo(), true);
            Repaint();
        }

        public void Redo()
        {
            if (!logicUndo.CanRedo) return;
            LevelEditorInspector.HideAll();
            NodeGroupUtility.Load(nodeGroupUndo.Redo());
            Project.Current.CacheNotes(editorNoteUndo.Redo());
            LogicEditorManager.Load(logicUndo.Redo(), true);
            Repaint();
        }

        public void Clear()
        {
            logicUndo.Clear();
            nodeGroupUndo.Clear();
            editorNoteUndo.Clear();
            Repaint();
        }

        public void RegisterUndo()
        {
            logicUndo.RegisterUndo(manager.GetSave());
            nodeGroupUndo.RegisterUndo(NodeGroupUtility.GetSave());
            editorNoteUndo.RegisterUndo(LogicEditorNoteSerializer.GetSave());
            Repaint();
        }

        private void Repaint()
        {
            // Both buttons follow the logic stack only.
            btnUndo.Toggle(logicUndo.CanUndo);
            btnRedo.Toggle(logicUndo.CanRedo);
        }        
    }
}
