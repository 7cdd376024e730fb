/*
 * Shows only the title of the inspected LogicEditorNode; the helper button is deactivated before
 * its Show is called.
 */
using UnityEngine;

namespace LevelEditor
{
    class LE_LI_Empty : LogicEditorInspector
    {
        [SerializeField]
        private TextMesh tmTitle;
        [SerializeField]
        private SimpleNodeHelperButton helper;

        public override void Show(object _entity)
        {
            base.Show(_entity);
            LogicEditorNode node = (LogicEditorNode) _entity;
            tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(node);
            helper.gameObject.SetActive(false);
            helper.Show();
        }
    }
}
