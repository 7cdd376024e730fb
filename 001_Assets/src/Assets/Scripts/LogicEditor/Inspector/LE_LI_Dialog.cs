/*
 * Edits the text of a dialogue action as a vertical stack of speaker lines, each split into
 * fixed-height pages. Show loads the text stored under the action's textID, and Initialize parses
 * it into lines. Finish writes it back with GetSave, and Hide calls Finish while the saved flag is
 * false. Pages are tracked by id in idsPages and counted in totalPages, which drives every
 * vertical offset, so CreatePage, RemovePage and the Move helpers must keep positions, sink order
 * and that count in step. The same inspector also switches between plain and question actions,
 * picks yes/no targets, and opens the character creator or picker.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;

namespace LevelEditor
{
    class LE_LI_Dialog : LogicEditorInspector
    {
        /// <summary>
        /// Id handed to the next page created; it starts at 1 and is reset by Clear, so ids are
        /// unique only until the dialog is reloaded.
        /// </summary>
        private int nextPageId = 1;

        /// <summary>
        /// Pages across all lines; every vertical position is derived from it, e.g. with 3 pages a
        /// new line starts 12.9 units below the prefab position.
        /// </summary>
        private int totalPages;
        private readonly List<DialogueLine> lines = new List<DialogueLine>();
        /// <summary>
        /// Maps page ids to pages, so click handlers that carry only an int id (remove, copy,
        /// paste) can find the page and its line.
        /// </summary>
        private readonly Dictionary<int, DialoguePage> idsPages = new Dictionary<int, DialoguePage>();
        
        [SerializeField]
        private GameObject wndMain;
        [SerializeField]
        private GameObject wndPicker;

        [SerializeField]
        private MUI_ClippedScroll scroll;
        [SerializeField]
        private MUI_ClippedScroll customScroll;
        [SerializeField]
        private MUI_ClippedScroll builtinScroll;
        [SerializeField]
        private Transform customScrollPos;
        [SerializeField]
        private Transform builtinScrollPos;
        [SerializeField]
        private Transform buttonsPivot;

        [SerializeField]
        private GameObject questionHolder;
        [SerializeField]
        private MUI_Checkbox questionCheckbox;
        [SerializeField]
        private MUI_Checkbox notificationCheckbox;

        [SerializeField]
        private Material matAddChar;

        [SerializeField]
        private CreateCharacterWindow characterCreator;
        [SerializeField]
        private WindowItem linePrefab;
        [SerializeField]
        private WindowItem portraitPrefab;
        [SerializeField]
        private WindowItem characterPrefab;

        /// <summary>
        /// Cleared by Show, by typing and by page removal; Hide saves only while it is false.
        /// </summary>
        private bool saved;
        protected override System.Type InspectingType => typeof(A_Dialoque); 
        
        A_Dialoque dialog;
        A_Dialoque_Question dialogQuestion;

        private MUI_MultilineInputText currentWriter;
        
        /// <summary>
        /// Gap between the last page and the buttons block below it.
        /// </summary>
        const float lowerPartOffset = 2.6f;
        /// <summary>
        /// Height of one page; lines and pages move by this step.
        /// </summary>
        const float pageOffset = 4.3f;
        const float characterOffset = 1.45f;
        
        private DialogCharacter editingCharacter;
        
        /// <summary>
        /// Lines of text a page holds before the input sink asks for another page.
        /// </summary>
        const int linesToBreak = 7;

        protected override void Awake()
        {
            base.Awake();
            // Both events are static, so they are removed in OnDestroy to keep them from calling a
            // destroyed inspector.
            MUI_MultilineInputText.onFocus += SetActivePageWriter;
            Project.OnProjectLoaded += ProjectLoaded;
        }

        private void OnDestroy()
        {
            MUI_MultilineInputText.onFocus -= SetActivePageWriter;
            Project.OnProjectLoaded -= ProjectLoaded;
        }

        void ProjectLoaded(Project p)
        {
            // A null project is ignored; otherwise the editor is emptied and the custom character
            // list is rebuilt for the new project.
            if (p == null)
                return;
            
            Clear();
            BuildCustomCharacterList();
        }

        /// <summary>
        /// Parses stored text of the form id, newline, text. An unescaped '#' opens a mark and the
        /// next line break closes it, so cMarks holds start/end pairs; e.g. "#0\nHello\n#5\nBye"
        /// gives [0,2,9,11], which yields the lines '#0'/'Hello' and '#5'/'Bye'.
        /// </summary>
        void Initialize(string allData)
        {
            List<int> cMarks = new List<int>();
            int posCMark = -1;
            for (var i = 0; i < allData.Length; i++)
            {
                if (posCMark != -1)
                {
                    // '\r' also closes a mark, so with CRLF text the id ends at the '\r' and Trim
                    // drops the '\n' from the text.
                    if (allData[i] == '\n' || allData[i] == '\r')
                    {
                        cMarks.Add(i);
                        posCMark = -1;
                    }
                }
                if(allData[i] == '#')
                    if (i == 0 || allData[i - 1] != '\\')
                    {
                        cMarks.Add(i);
                        posCMark = 0;
                    }
            }
            
            // Rounds down to an even count, dropping a final '#' that has no line break after it.
            int idx = cMarks.Count/2;
            idx *= 2;

            for (int i = 0; i < idx; i += 2)
            {
                // The id keeps its leading '#'; the text runs to the next '#' mark, or to the end
                // for the last pair.
                string chId = allData.Substring(cMarks[i], cMarks[i+1] - cMarks[i]).Trim();
                int p1 = cMarks[i + 1] + 1;
                int p2 = (i + 2 >= idx) ? allData.Length : cMarks[i + 2];
                
                string text = allData.Substring(p1, p2 - p1).Trim();

                // Unlike AddDialogueLine, no page is created here; the text is handed to the
                // line's sink.
                DialogueLine line = CreateDialogueLine();
                SetDialogueCharacter(line, chId);
                line.inputSink.Init(text);
            }

            // Empty or unparsable text still gets one blank line with one page.
            if (idx == 0)
                AddDialogueLine();

            AdjustLowerPart();
            scroll.ContentsChanged();
        }

        /// <summary>
        /// Stores the id and, when it names a known character, shows its portrait material and the
        /// browse button, enabling edit only for editable characters. Unknown ids disable edit, and
        /// an empty id changes no visuals.
        /// </summary>
        void SetDialogueCharacter(DialogueLine line, string id)
        {
            line.SetCharacterId(id);
            if (id.Length > 0)
            {
                var character = DialogCharacterList.Get(id);
                if (character != null)
                {
                    line.renderer.material = character.GetMaterial();
                    line.btnBrowse.SetActive(true);
                    
                    line.btnEditCharacter.Toggle(character.IsEditable);
                }
                else
                    line.btnEditCharacter.Toggle(false);
            }
            SetDirty();
        }
        
        void Clear()
        {
            // Destroys the line objects; the lists, page count and id counter are reset to match.
            Window.EmptyHolder(scroll.container.transform);
            
            lines.Clear();
            idsPages.Clear();
            totalPages = 0;
            nextPageId = 1;

            saved = false;
        }

        public override void Show()
        {
            base.Show();

            saved = false;
        }

        /// <summary>
        /// Unsaved edits are written by Finish before the inspector closes.
        /// </summary>
        public override void Hide()
        {
            if (!saved)
                Finish();
            base.Hide();
        }

        /// <summary>
        /// Loads the given dialogue action. It mirrors the action's question and notification
        /// flags, rebuilds the lines from the text stored under its textID, and builds the
        /// character lists only while the builtin list is still empty.
        /// </summary>
        public override void Show(object obj)
        {
            base.Show();

            dialog = (A_Dialoque)obj;
            bool ques = dialog is A_Dialoque_Question;
            questionCheckbox.Set(ques);
            questionHolder.SetActive(ques);
            
            notificationCheckbox.Set(dialog.useNotification);

            if (ques)
                dialogQuestion = dialog as A_Dialoque_Question;
            else
                dialogQuestion = null;

            string allData = LogicEditorDialogs.Get(dialog.textID);
            if (allData == null)
                allData = string.Empty;
            
            wndMain.SetActive(true);
            wndPicker.SetActive(false);

            Clear();
            Initialize(allData);

            if (builtinScroll.container.transform.childCount == 0)
            {
                BuildCharacterList();
                BuildCustomCharacterList();
            }
        }

        /// <summary>
        /// When already saved, this closes the inspector. Otherwise it drops near-empty pages,
        /// stores GetSave under textID and marks the dialog saved, so a second call hides.
        /// </summary>
        public void Finish()
        {
            if (saved)
            {
                Hide();
                return;
            }
            SyncPages();
            LogicEditorDialogs.Set(dialog.textID, GetSave());
            saved = true;
            SetDirty();
        }

        /// <summary>
        /// Callback from the character creator: reopens this inspector through Show, which clears
        /// saved, and rebuilds the custom list to show the new or changed character.
        /// </summary>
        void FinishCharacterEditing(DialogCharacter dc)
        {
            Show();
            BuildCustomCharacterList();
            SetDirty();
        }
        
        /// <summary>
        /// Renames a character in every stored dialog and in the open lines. Only a line whose
        /// trimmed content equals oldId is changed, so text lines that merely mention the id are
        /// left alone.
        /// </summary>
        void AlterCharacterId(DialogCharacter dc, string newId)
        {
            string oldId = dc.id;
            // Keys are copied first so the loop can assign into the dictionary while walking them.
            int[] ids = new int[LogicEditorDialogs.dialogs.Count];
            LogicEditorDialogs.dialogs.Keys.CopyTo(ids, 0);
            foreach(var id in ids)
            {
                string[] parts = LogicEditorDialogs.dialogs[id].Split('\n');
                for (int k = 0; k < parts.Length; k++)
                    if (parts[k].Trim() == oldId)
                        parts[k] = parts[k].Replace(oldId, newId);
                LogicEditorDialogs.dialogs[id] = string.Join("\n", parts);
            }

            // Open lines update only their id and edit-button parameter; portraits are not
            // refreshed here.
            foreach(var line in lines)
            {
                if (line.characterId == oldId)
                    line.SetCharacterId(newId);
            }
            SetDirty();
        }
        
        /// <summary>
        /// Fills the builtin picker grid; each cell gets the character's material and carries its
        /// id as the click parameter.
        /// </summary>
        void BuildCharacterList()
        {
            Window.EmptyHolder(builtinScroll.container.transform, 0);

            int total = DialogCharacterList.builtinCharacters.Count;
            if (total == 0)
                return;
            
            Window.BuildListGrid(total, total, characterOffset, 0, Window.GridAlignment.Side, builtinScroll.container.transform, builtinScrollPos, characterPrefab, null, (idx, c) =>
            {
                WindowItem w = (WindowItem)c;
                DialogCharacter dc = DialogCharacterList.builtinCharacters[idx];
                w.renderers[0].material = dc.GetMaterial();
                w.GetComponent<MUI_click_CallFunction_String>().param = dc.id;
            });
            builtinScroll.ContentsChanged();
        }
        
        /// <summary>
        /// Same as BuildCharacterList for the project's custom characters; it is called again
        /// whenever custom characters change.
        /// </summary>
        void BuildCustomCharacterList()
        {
            Window.EmptyHolder(customScroll.container.transform, 0);

            int total = DialogCharacterList.customCharacters.Count;
            if (total == 0)
                return;
            
            Window.BuildListGrid(total, total, characterOffset, 0, Window.GridAlignment.Side, customScroll.container.transform, customScrollPos, characterPrefab, null, (idx, c) =>
            {
                WindowItem w = (WindowItem)c;
                DialogCharacter dc = DialogCharacterList.customCharacters[idx];
                w.renderers[0].material = dc.GetMaterial();
                w.GetComponent<MUI_click_CallFunction_String>().param = dc.id;
            });
            customScroll.ContentsChanged();
        }
        
        /// <summary>
        /// Before saving, removes pages whose trimmed text is empty or one character long. Pages
        /// are walked backwards so removals do not shift pages not yet visited; with one page or
        /// none, nothing is removed.
        /// </summary>
        void SyncPages()
        {
            if (totalPages <= 1)
                return;
            for(var l = 0; l < lines.Count; ++l)
                for (var p = lines[l].pages.Count - 1; p >= 0; p--)
                {
                    string text = lines[l].pages[p].text.text.Trim();
                    if (string.IsNullOrEmpty(text) || text.Length <= 1)
                        RemovePage(lines[l].pages[p].id);
                }
        }

        void AdjustLowerPart()
        {
            // Puts the buttons below all pages, e.g. 3 pages give y = -(2.6 + 4.3*3) = -15.5.
            buttonsPivot.localPosition = new Vector3(0, -(lowerPartOffset) - pageOffset * totalPages, 0);
            scroll.ContentsChanged();
        }

        /// <summary>
        /// Tracks the focused multiline input: detaches the change handler from the previous input
        /// and attaches it to the new one, so any typing clears saved.
        /// </summary>
        void SetActivePageWriter(MUI_MultilineInputText input)
        {
            if (currentWriter != null && currentWriter != input)
                currentWriter.textChanged -= WriterTextChanged;
            currentWriter = input;
            input.textChanged += WriterTextChanged;
        }

        void WriterTextChanged(string text)
        {
            saved = false;
        }

        /// <summary>
        /// Adds a page to a line at localIdx, or appends it when localIdx is -1. The page's id goes
        /// into its buttons' click parameters and the idsPages map, and its sender joins the line's
        /// sink. Later pages and all following lines move down one page height.
        /// </summary>
        DialoguePage CreatePage(DialogueLine dialogueLine, int localIdx = -1)
        {
            DialoguePage page = new DialoguePage();

            WindowItem item = Instantiate(linePrefab, dialogueLine.gameObject.transform);
            page.text = item.textMeshes[0];
            page.text.text = string.Empty;
            page.dialogueLine = dialogueLine;
            page.gameObject = item.gameObject;

            item.gameObject.SetActive(true);

            item.objects[0].GetComponent<MUI_click_CallFunction_Int>().param = nextPageId;
            // These two buttons are shown only on a line's first page.
            item.objects[2].SetActive(dialogueLine.pages.Count == 0);
            item.objects[2].GetComponent<MUI_click_CallFunction_Int>().param = nextPageId;
            item.objects[3].SetActive(dialogueLine.pages.Count == 0);
            item.objects[3].GetComponent<MUI_click_CallFunction_Int>().param = nextPageId;
            
            page.sinkSender = item.objects[1].GetComponent<MultilineInputColliderSinkSender>();
            page.sinkSender.sink = dialogueLine.inputSink;

            page.id = nextPageId;
            idsPages.Add(nextPageId++, page);
            
            dialogueLine.inputSink.senders.Add(page.sinkSender);
            
            if (localIdx != -1 && localIdx < dialogueLine.pages.Count)
                dialogueLine.pages.Insert(localIdx, page);
            else
                dialogueLine.pages.Add(page);

            // Inserting shifts the pages from localIdx down and raises their order; the new page
            // is then placed absolutely, e.g. index 2 sits at y = -8.6.
            if (localIdx == -1) localIdx = dialogueLine.pages.Count - 1;
            else MovePagesFrom(dialogueLine, localIdx,-1);

            Vector3 pos = item.transform.localPosition;
            pos.y = -pageOffset * localIdx;
            item.transform.localPosition = pos;

            // Lines after this one move down to make room.
            MoveLinesFrom(page.dialogueLine, -1);
            page.sinkSender.order = localIdx;
            totalPages++;

            return page;
        }

        /// <summary>
        /// Removes a line and renumbers the remaining lines' click parameters to their new list
        /// indexes, which BrowseCharacter uses. An editor left without lines gets a fresh one.
        /// Lines below are not moved here because RemovePage has already shifted them.
        /// </summary>
        void RemoveDialogueLine(DialogueLine dialogueLine)
        {
            lines.Remove(dialogueLine);
            for (int i = 0; i < lines.Count; i++)
                lines[i].inputSink.GetComponent<MUI_click_CallFunction_Int>().param = i;
            
            DestroyImmediate(dialogueLine.gameObject);
            
            if(lines.Count == 0)
                AddDialogueLine();
        }

        /// <summary>
        /// Shifts every line after dialogueLine by one page height; -1 moves down and 1 moves up.
        /// </summary>
        void MoveLinesFrom(DialogueLine dialogueLine, int direction)
        {
            Vector3 moveDir = new Vector3(0, pageOffset * direction, 0);
            for(int i = lines.IndexOf(dialogueLine) + 1; i < lines.Count;++i)
                lines[i].gameObject.transform.localPosition += moveDir;
        }

        void MovePagesFrom(DialoguePage page, int direction)
        {
            MovePagesFrom(page.dialogueLine, page.dialogueLine.pages.IndexOf(page), direction);
        }

        /// <summary>
        /// Shifts pages from idx on and changes their sink order opposite to direction, so moving
        /// down by one (-1) raises order by one.
        /// </summary>
        void MovePagesFrom(DialogueLine dialogueLine, int idx, int direction)
        {
            Vector3 moveDir = new Vector3(0, pageOffset * direction, 0);
            for(int i = idx; i < dialogueLine.pages.Count;++i) {
                dialogueLine.pages[i].gameObject.transform.localPosition += moveDir;
                dialogueLine.pages[i].sinkSender.order -= direction;
            }
        }

        /// <summary>
        /// Writes each line as id, newline, text, newline, the format Initialize reads. Lines whose
        /// trimmed text is shorter than two characters are dropped; e.g. '#0' with 'Hi' gives
        /// "#0\nHi\n".
        /// </summary>
        public string GetSave()
        {
            string save = "";
            foreach (var line in lines)
            {
                string allText = line.inputSink.GetText().Trim();
                if (!string.IsNullOrEmpty(allText) && allText.Length > 1)
                    save += line.characterId + "\n" + allText + "\n";
            }
            return save;
        }

        /// <summary>
        /// idx is the line index from the portrait's click parameter; SelectCharacter applies the
        /// picker's choice.
        /// </summary>
        internal void BrowseCharacter(int idx)
        {
            wndMain.SetActive(false);
            wndPicker.SetActive(true);
            choosingLineCharacter = lines[idx];
        }

        /// <summary>
        /// Creates a line container below all existing pages, with a portrait widget that also
        /// carries the input sink. The line starts with the default id '#0', browse and edit
        /// hidden, and no pages.
        /// </summary>
        DialogueLine CreateDialogueLine()
        {
            GameObject container = new GameObject(lines.Count.ToString());
            container.transform.parent = scroll.container.transform;
            container.transform.localScale = Vector3.one;
            container.transform.localPosition = new Vector3(0, linePrefab.transform.localPosition.y - pageOffset * totalPages, 0);

            WindowItem wi = Instantiate(portraitPrefab, container.transform);
            Vector3 piPos = wi.transform.localPosition;
            piPos.y = 0.575f;
            wi.transform.localPosition = piPos;

            wi.GetComponent<MUI_click_CallFunction_Int>().param = lines.Count;
            wi.gameObject.SetActive(true);

            DialogueLine dialogue = new DialogueLine
            {
                characterId = "#0",
                gameObject = container,
                btnBrowse = wi.objects[0],
                btnEditCharacter = wi.objects[1].GetComponent<UI.Button>(),
                inputSink = wi.GetComponent<MultilineInputColliderSink>(),
                renderer = wi.renderers[0]
            };
            
            dialogue.btnEditCharacter.Toggle(false);
            dialogue.btnBrowse.SetActive(false);
            
            dialogue.inputSink.linesToOverflow = linesToBreak;
            // The sink calls this to get another page when text passes linesToBreak lines; the
            // page is appended, the layout updated and the page's sender returned.
            dialogue.inputSink.onOverflow = () =>
            {
                DialoguePage pa = CreatePage(dialogue);
                AdjustLowerPart();
                scroll.ContentsChanged();
                return pa.sinkSender;
            };

            lines.Add(dialogue);
            return dialogue;
        }

        void AddDialogueLine()
        {
            DialogueLine dialogue = CreateDialogueLine();
            CreatePage(dialogue);

            AdjustLowerPart();
            scroll.ContentsChanged();
        }

        /// <summary>
        /// Removes a page by id. Later lines and pages move up one page height, and the sender at
        /// the page's index is dropped, so senders must stay parallel to pages; the sink then drops
        /// that page. A line left without pages is removed. An unknown id throws
        /// KeyNotFoundException.
        /// </summary>
        internal void RemovePage(int pageId)
        {
            totalPages--;
            DialoguePage page = idsPages[pageId];
            idsPages.Remove(pageId);

            MoveLinesFrom(page.dialogueLine, 1);
            MovePagesFrom(page, 1);

            int idx = page.dialogueLine.pages.IndexOf(page);
            page.dialogueLine.inputSink.senders.RemoveAt(idx);
            page.dialogueLine.pages.Remove(page);
            
            page.dialogueLine.inputSink.RemovePage(idx);
            
            DestroyImmediate(page.gameObject);

            if (page.dialogueLine.pages.Count == 0)
                RemoveDialogueLine(page.dialogueLine);
            
            AdjustLowerPart();
            scroll.ContentsChanged();

            saved = false;
        }

        internal void CopyText(int pageId)
        {
            idsPages[pageId].dialogueLine.inputSink.CopyText();
        }

        /// <summary>
        /// All but the first page are removed, last first, so pasting starts from a single page.
        /// </summary>
        internal void PasteText(int pageId)
        {
            var dl = idsPages[pageId].dialogueLine;
            while (dl.pages.Count > 1)
                RemovePage(dl.pages[dl.pages.Count - 1].id);
            dl.inputSink.PasteText();
        }
        
        /// <summary>
        /// base.Hide skips the save in this class's Hide, leaving the dialog state for
        /// FinishCharacterEditing to return to. The new id is '#' plus a random int, which may be
        /// negative.
        /// </summary>
        internal void CreateCharacter()
        {
            base.Hide();
            characterCreator.gameObject.SetActive(true);
            editingCharacter = characterCreator.Create(string.Format("#{0}", UnityEngine.Random.Range(int.MinValue, int.MaxValue)));
            characterCreator.onModified = FinishCharacterEditing;
            characterCreator.SetNameFromID(string.Empty);
        }

        /// <summary>
        /// Unknown ids do nothing. Unlike CreateCharacter, this also hooks id changes, so renames
        /// reach stored dialogs through AlterCharacterId.
        /// </summary>
        internal void EditCharacter(string id)
        {
            editingCharacter = DialogCharacterList.Get(id);
            if (editingCharacter == null)
                return;
            
            base.Hide();
            characterCreator.gameObject.SetActive(true);
            characterCreator.Draw(editingCharacter);
            characterCreator.SetNameFromID(editingCharacter.id);
            characterCreator.onModified = FinishCharacterEditing;
            characterCreator.onIdChanged = AlterCharacterId;
        }
        
        /// <summary>
        /// Line waiting for a picked character; null until BrowseCharacter runs and kept
        /// afterwards.
        /// </summary>
        DialogueLine choosingLineCharacter;
        
        internal void SelectCharacter(string id)
        {
            if (choosingLineCharacter == null)
                return;

            SetDialogueCharacter(choosingLineCharacter, id);
            wndMain.SetActive(true);
            wndPicker.SetActive(false);
            scroll.ContentsChanged();
        }

        /// <summary>
        /// Lets the user pick the yes target on the graph. A previous yes target, stored as a
        /// non-zero node id, is disconnected before the new one is stored.
        /// </summary>
        internal void ChooseYes()
        {
            LogicEditorManager.PickConnection(dialog.Node, Color.green, edge =>
            {
                if (dialogQuestion.activateNodeYes != 0)
                    LogicEditorManager.BreakConnection(dialog.Node, LogicEditorManager.GetItem<LogicEditorNode>(dialogQuestion.activateNodeYes));
                dialogQuestion.activateNodeYes = edge.to.id;
                dialogQuestion.FixQuestionConnectionOrder();
                SetDirty();
            });
            LevelEditorInspector.HideAll();
        }

        /// <summary>
        /// Same as ChooseYes for the no target.
        /// </summary>
        internal void ChooseNo()
        {
            LogicEditorManager.PickConnection(dialog.Node, Color.red, edge =>
            {
                if (dialogQuestion.activateNodeNo != 0)
                    LogicEditorManager.BreakConnection(dialog.Node, LogicEditorManager.GetItem<LogicEditorNode>(dialogQuestion.activateNodeNo));
                dialogQuestion.activateNodeNo = edge.to.id;
                dialogQuestion.FixQuestionConnectionOrder();
                SetDirty();
            });
            LevelEditorInspector.HideAll();
        }

        /// <summary>
        /// Replaces the node's action with a question or a plain dialogue, copying textID and
        /// notification so the stored text carries over. All connections of the node are removed,
        /// so targets must be picked again.
        /// </summary>
        internal void QuestionChanged(bool state)
        {
            if (state)
            {
                A_Dialoque_Question q = LogicAction.Create<A_Dialoque_Question>(dialog.Node);
                q.textID = dialog.textID;
                q.useNotification = dialog.useNotification;
                dialogQuestion = q;
                dialog = q;
            }
            else
            {
                A_Dialoque q = LogicAction.Create<A_Dialoque>(dialog.Node);
                q.textID = dialog.textID;
                q.useNotification = dialog.useNotification;
                dialogQuestion = null;
                dialog = q;
            }
            questionHolder.SetActive(state);
            ((ActionNode)dialog.Node.node).action = dialog;
            
            LogicEditorManager.RemoveConnectingNodes(dialog.Node);
            LevelEditorInspector.Find<LogicEditorNodeInspector>().Repaint();
            SetDirty();
        }

        internal void NotificationChanged(bool state)
        {
            dialog.useNotification = state;
            SetDirty();
        }

        /// <summary>
        /// One speaker block: a character id, a portrait and one input sink whose text spans the
        /// block's pages.
        /// </summary>
        class DialogueLine
        {
            public string characterId;
            public GameObject gameObject;
            public GameObject btnBrowse;
            public UI.Button btnEditCharacter;
            public Renderer renderer;
            public MultilineInputColliderSink inputSink;
            public List<DialoguePage> pages = new List<DialoguePage>();

            /// <summary>
            /// Keeps the edit button's parameter equal to the id, so EditCharacter receives it.
            /// </summary>
            public void SetCharacterId(string id)
            {
                characterId = id;
                btnEditCharacter.GetComponent<MUI_click_CallFunction_String>().param = characterId;
            }
        }

        /// <summary>
        /// One page of a line; id is its key in idsPages and the parameter of its buttons.
        /// </summary>
        class DialoguePage
        {
            public int id;
            public TextMesh text;
            public DialogueLine dialogueLine;
            public GameObject gameObject;
            public MultilineInputColliderSinkSender sinkSender;
        }
    }
}
