/*
 * Pre-creates and reuses logic editor node objects, keeping one list per node type. Awake creates
 * 100 nodes per type. Get returns the first node in that list whose alive flag is false, or grows
 * the list by another 100 when all are alive, then clears its node and group references and marks
 * it alive. The pool never destroys nodes; a node is reused once its alive flag is false again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LevelEditor
{
    public class LogicEditorNodePool : MonoBehaviour
    {
        /// <summary>
        /// Indexed by the int value of LogicEditorNode.Type, so one prefab is needed for each of
        /// the four pool slots.
        /// </summary>
        [SerializeField] private LogicEditorNode[] prefabs;

        /// <summary>
        /// One list per type value 0 to 3; a type whose value is outside that range throws.
        /// </summary>
        private readonly List<LogicEditorNode>[] pool = new List<LogicEditorNode>[4];
        private const int PoolSize = 100;
        private static LogicEditorNodePool instance;

        private void Awake()
        {
            instance = this;            
            
            for (int i = 0; i < pool.Length; i++)
            {
                pool[i] = new List<LogicEditorNode>(0);
                Expand(i);
            }
        }
        
        public static LogicEditorNode Get(LogicEditorNode.Type type)
        {
            int idx = (int)type;
            // Find scans linearly; when it returns null, Expand adds 100 nodes and returns the
            // first of them.
            var node = instance.Find(idx) ?? instance.Expand(idx);       
            node.node = null;
            node.nodeGroup = null; 
            node.SetAlive();
            return node;
        }

        private LogicEditorNode Find(int type)
        {
            List<LogicEditorNode> pool = this.pool[type];
            for (int i = 0, l = pool.Count; i < l; i++)
            {
                if (!pool[i].alive)
                {
                    return pool[i];
                }
            }
            return null;
        }
        
        private LogicEditorNode Expand(int type)
        {
            List<LogicEditorNode> pool = this.pool[type];
            // Capacity is raised by exactly PoolSize before adding, so the adds below do not
            // reallocate and Capacity stays equal to Count.
            pool.Capacity += PoolSize;

            for (int i = 0; i < PoolSize; i++)
            {
                LogicEditorNode node = Instantiate(prefabs[type], transform);
                node.gameObject.SetActive(true);
                // New nodes stay active but hidden until handed out.
                node.ToggleVisibility(false);
                
                pool.Add(node);
            }

            // Index of the first node added in this call: the first Expand gives capacity 100 and
            // returns index 0, the next gives 200 and returns index 100.
            return pool[pool.Capacity - PoolSize];
        }  
    }
}
